/*
 * Backs the virtual screen settings page. It tracks the selected mode (Extend, Work, Game,
 * Custom1, Custom2), computes canvas geometry for the preview drawings, edits and persists two
 * custom grid layouts, and manages per-mode wallpaper and advanced preferences. Mode toggles flow
 * into SetCurrentModeEnableFlag, which records _selectedMode and then either starts a cold-start
 * activation or closes or launches the runtime. Apply and Preview build layout JSON from the
 * primary screen metadata and hand it to ModeRuntimeCoordinator or TemporaryPreviewCoordinator.
 * Preference setters save through the mode profile repository and push incremental runtime
 * updates; _isInitializing and _isLoadingModeProfile guard them so values loaded back are never
 * saved again. Wallpaper rows load off the UI thread, a generation counter discards stale results,
 * custom layouts round-trip through a versioned JSON file, and runtime start and activation tasks
 * are chained so hardware-removal shutdown can wait for them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.Input;
using DisplayWidgetCenter.Pages.VirtualScreenSettings.Language;
using Microsoft.Win32;
using Newtonsoft.Json;
using Serilog;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    // DisplayWidgetCenter.RelayCommand (its own ICommand) would hide the toolkit's RelayCommand used here.
    using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

    /// <summary>
    /// ObservableObject supplies SetProperty, which returns true only when the stored value
    /// actually changed. Most setters below key their side effects off that result, so assigning
    /// the current value again does nothing.
    /// </summary>
    public class VirtualScreenSettingsViewModel : ObservableObject
    {
        // Skip runtime commands and activation feedback while loading or switching profiles.
        private bool _isLoadingModeProfile=false;
        // Editing a Mode may load profiles and reset state without starting an activation flow.
        private bool _suppressModeTransition = false;
        /// <summary>
        /// True only while the constructor runs. Mode and preference setters check it so the
        /// initial assignments trigger no activation, saving or telemetry. The constructor clears
        /// it just before calling OnVirtualScreenLoaded.
        /// </summary>
        private bool _isInitializing = true;
        // Tracks /App/Set mode; Cold-start probing is a separate transaction channel.
        private VirtualScreenMode _selectedMode = VirtualScreenMode.ExtendMode;
        /// <summary>
        /// Tail of the runtime start and activation tasks chained by TrackVirtualScreenOperation.
        /// It starts completed, so the first tracked task simply replaces it.
        /// HandleR1HardwareChangedAsync awaits it before deciding whether a shutdown message is
        /// needed.
        /// </summary>
        private Task _pendingVirtualScreenOperation = Task.CompletedTask;
        private readonly IModeProfileRepository _modeProfileRepository;
        private readonly IWallpaperLibrary _wallpaperLibrary;
        /// <summary>
        /// Runtime command sink. When the caller passes null, the constructor creates a
        /// VirtualScreenRuntimeCommands. The two preview fields below are the same object cast to
        /// optional interfaces; they stay null when it does not implement them, and the preview
        /// handlers check for that before use.
        /// </summary>
        private readonly IVirtualScreenRuntimeCommands _runtimeCommands;
        private readonly IScreenPreviewRuntimeCommands _screenPreviewRuntimeCommands;
        private readonly IWallpaperPreviewRuntimeCommands _wallpaperPreviewRuntimeCommands;
        /// <summary>
        /// Created per instance over _runtimeCommands. It owns the applied-mode state that the
        /// Using badges read, and it raises AppliedModeChanged, which the constructor subscribes
        /// to.
        /// </summary>
        private readonly ModeRuntimeCoordinator _runtimeCoordinator;
        /// <summary>
        /// Defaults to the shared provider instance, so a preview seen here may have been started
        /// elsewhere. OnVirtualScreenLoaded attaches its StateChanged handler and
        /// OnVirtualScreenUnloaded detaches it.
        /// </summary>
        private readonly TemporaryPreviewCoordinator _temporaryPreviewCoordinator;
        private readonly IWallpaperThumbnailProvider _wallpaperThumbnailProvider;
        /// <summary>
        /// Held in a field so the same delegate instance is handed to the event bus. The lambda
        /// discards the returned task, so HandleR1HardwareChangedAsync catches and logs its own
        /// errors.
        /// </summary>
        private readonly Action<R1HardwareChangedEvent> _onR1HardwareChanged;
        /// <summary>
        /// Stops OnTemporaryPreviewStateChanged from being attached twice when Loaded is raised
        /// again after the constructor already subscribed.
        /// </summary>
        private bool _isTemporaryPreviewSubscribed;
        /// <summary>
        /// Re-entrancy guard. A second removal event that arrives while the first is still awaiting
        /// is logged and ignored.
        /// </summary>
        private bool _isHandlingR1Removal;

        /// <summary>
        /// Native pixel sizes of the synthetic displays for each ratio. GetSyntheticSizeForRatio
        /// pairs each size with its ratio units, and the layout builders pass them as HRes and
        /// VRes.
        /// </summary>
        private const int Synthetic16v9Width = 1920;
        private const int Synthetic16v9Height = 1080;
        private const int Synthetic32v9Width = 3840;
        private const int Synthetic32v9Height = 1080;
        private const int Synthetic48v9Width = 5760;
        private const int Synthetic48v9Height = 1080;
        private const int Synthetic4v3Width = 1600;
        private const int Synthetic4v3Height = 1200;
        private const int Synthetic9v16Width = 1080;
        private const int Synthetic9v16Height = 1920;
        /// <summary>
        /// Logical grid coordinates used as display centers in the Work and Game layout JSON.
        /// BuildWorkLayout and BuildGameLayout show how side and stacked screens are offset from
        /// them.
        /// </summary>
        private const int WorkMainAnchorX = 67;
        private const int WorkMainAnchorY = 27;
        private const int GameMainAnchorX = 67;
        private const int GameTopAnchorY = 27;
        private const int GameBottomYOffset = 9;
        /// <summary>
        /// Gap in canvas units between adjacent preview rectangles in the Work and Game drawings.
        /// </summary>
        internal const int PreviewScreenGap = 8;
        /// <summary>
        /// Margin added on every side of the custom main screen, so its container is 24 units wider
        /// and taller than the screen inside it.
        /// </summary>
        internal const int CustomMainContainerPadding = 12;
        /// <summary>
        /// Caps applied by InitializeMainScreenVisualDimensions. For example, a 43:18 ratio gives
        /// 645x270 before the cap and 480x270 after it.
        /// </summary>
        private const int MainScreenMaxVisualWidth = 480;
        private const int MainScreenMaxVisualHeight = 424;
        /// <summary>
        /// Fallback main-screen size (16:9 at 15 units per ratio unit). It is also the fixed size
        /// of each Work side preview and the fixed height of the Game synthetic preview.
        /// </summary>
        private const int MainScreenDefaultVisualWidth = 240;
        private const int MainScreenDefaultVisualHeight = 135;
        /// <summary>
        /// Scale from logical ratio units to canvas units, shared by the preview sizes and the
        /// custom canvas conversion helpers; 16 units become 240.
        /// </summary>
        internal const int MainScreenPixelsPerRatioUnit = 15;
        /// <summary>
        /// Canvas for the main screen visual. Centering uses integer division, so a 135-unit height
        /// on the 424 canvas gets a top of 144, not 144.5.
        /// </summary>
        private const int CanvasWidth = 968;
        private const int CanvasHeight = 424;
        /// <summary>
        /// Height of the shared Work preview canvas, used to center the main and side previews
        /// vertically.
        /// </summary>
        private const int WorkGameCanvasHeight = 404;
        /// <summary>
        /// Fixed Canvas.Top of the Game main screen; the synthetic preview is stacked above it.
        /// </summary>
        private const int GameModeMainScreenCanvasTop = 254;
        internal const int CustomCanvasWidth = 1200;
        internal const int CustomCanvasHeight = 450;
        /// <summary>
        /// At startup, InitializeCustomLayoutItems discards a layout file with any other Version
        /// and rewrites it empty.
        /// </summary>
        private const int CustomLayoutConfigVersion = 2;
        private const string CustomLayoutFolderName = "VirtualScreenSettings";
        private const string CustomLayoutFileName = "CustomLayouts.json";
        /// <summary>
        /// Mode keys that route custom layout items to their collections. NormalizeCustomMode maps
        /// case variants onto these exact strings.
        /// </summary>
        private const string Custom1ModeName = "Custom1Mode";
        private const string Custom2ModeName = "Custom2Mode";
        /// <summary>
        /// Ratio strings used in settings and layout items. NormalizeKnownRatio recognizes all of
        /// them except 21:9, which falls back to 16:9 like any unknown string.
        /// </summary>
        internal const string Ratio4v3Value = "4:3";
        internal const string Ratio16v9Value = "16:9";
        internal const string Ratio21v9Value = "21:9";
        internal const string Ratio32v9Value = "32:9";
        internal const string Ratio48v9Value = "48:9";
        internal const string Ratio9v16Value = "9:16";

        /// <summary>
        /// Backing fields for the mode toggles. The Extend field is declared further down with an
        /// initial value of true.
        /// </summary>
        private bool _workModeEnabled;

        private bool _gameModeEnabled;

        private bool _custom1ModeEnabled;

        private bool _custom2ModeEnabled;

        /// <summary>
        /// The mode toggles act like radio buttons. Each setter reacts only when its value changes
        /// to true outside construction, and then hands the mode to SetCurrentModeEnableFlag.
        /// Turning a toggle off does nothing here.
        /// </summary>
        public bool ExtendModeEnabled
        {
            get => _extendModeEnabled;
            set
            {
                if (SetProperty(ref _extendModeEnabled, value))
                {
                    if (_isInitializing) return;
                    if (_extendModeEnabled) { SetCurrentModeEnableFlag(_extendModeEnabled, VirtualScreenMode.ExtendMode); }
                }
            }
        }

        public bool WorkModeEnabled
        {
            get => _workModeEnabled;
            set
            {
                if (SetProperty(ref _workModeEnabled, value))
                {
                    if (_isInitializing) return;
                    if (_workModeEnabled) { SetCurrentModeEnableFlag(_workModeEnabled, VirtualScreenMode.WorkMode); }
                }
            }
        }

        public bool GameModeEnabled
        {
            get => _gameModeEnabled;
            set
            {
                if (SetProperty(ref _gameModeEnabled, value))
                {
                    if (_isInitializing) return;
                    if (_gameModeEnabled) { SetCurrentModeEnableFlag(_gameModeEnabled, VirtualScreenMode.GameMode); }
                }
            }
        }

        public bool Custom1ModeEnabled
        {
            get => _custom1ModeEnabled;
            set
            {
                if (SetProperty(ref _custom1ModeEnabled, value))
                {
                    if (_isInitializing) return;
                    if (_custom1ModeEnabled) { SetCurrentModeEnableFlag(_custom1ModeEnabled, VirtualScreenMode.Custom1Mode); }
                }
            }
        }

        public bool Custom2ModeEnabled
        {
            get => _custom2ModeEnabled;
            set
            {
                if (SetProperty(ref _custom2ModeEnabled, value))
                {
                    if (_isInitializing) return;
                    if (_custom2ModeEnabled) { SetCurrentModeEnableFlag(_custom2ModeEnabled, VirtualScreenMode.Custom2Mode); }
                }
            }
        }

        /// <summary>
        /// Last applied mode, copied from _runtimeCoordinator by UpdateActiveMode. Each Is...Active
        /// property compares against a different value, so at most one Using badge is true.
        /// </summary>
        private AppliedMode _activeMode;

        /// <summary>
        /// Whether VirtualScreenOnly is currently in ExtendMode.
        /// Drives the "Using" badge on the mode card.
        /// </summary>
        public bool IsExtendModeActive => _activeMode == AppliedMode.Extend;

        /// <summary>Whether VirtualScreenOnly is currently in WorkMode.</summary>
        public bool IsWorkModeActive => _activeMode == AppliedMode.Work;

        /// <summary>Whether VirtualScreenOnly is currently in GameMode.</summary>
        public bool IsGameModeActive => _activeMode == AppliedMode.Game;

        /// <summary>Whether VirtualScreenOnly is currently in Custom1Mode.</summary>
        public bool IsCustom1ModeActive => _activeMode == AppliedMode.Custom1;

        /// <summary>Whether VirtualScreenOnly is currently in Custom2Mode.</summary>
        public bool IsCustom2ModeActive => _activeMode == AppliedMode.Custom2;

        // AppliedModeChanged events may arrive on pipe worker threads. Updating the
        // bindable "Using" state must happen on the UI thread.
        private void OnAppliedModeChanged()
        {
            // CheckAccess is false off the dispatcher thread, so the update is queued with
            // BeginInvoke and this call returns at once. With no application or dispatcher, the
            // update runs inline.
            if (Application.Current != null && Application.Current.Dispatcher != null &&
                !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke((Action)UpdateActiveMode);
                return;
            }
            UpdateActiveMode();
        }

        // Refresh all five "Using" badges (RaisePropertyChanged-style notifications).
        private void UpdateActiveMode()
        {
            // Reads the coordinator at run time rather than taking an event argument, so a queued
            // update always shows the latest applied mode.
            var newMode = _runtimeCoordinator.CurrentAppliedMode;
            // Returning early on an unchanged mode avoids raising five change notifications for
            // repeated events.
            if (_activeMode == newMode)
                return;
            _activeMode = newMode;
            OnPropertyChanged(nameof(IsExtendModeActive));
            OnPropertyChanged(nameof(IsWorkModeActive));
            OnPropertyChanged(nameof(IsGameModeActive));
            OnPropertyChanged(nameof(IsCustom1ModeActive));
            OnPropertyChanged(nameof(IsCustom2ModeActive));
        }

        /// <summary>
        /// ExtendMode starts selected. The setter logic for it is in ExtendModeEnabled above.
        /// </summary>
        private bool _extendModeEnabled = true;

        // Game Mode's selected ratio. Game mode supports one ratio at a time;
        // Work mode remains 1920x1080 per side.
        private string _selectedGameModeRatio = Ratio32v9Value;

        // Game Mode ratio selection. Work and Extend modes do not use this ratio.
        public bool Ratio16v9Enabled
        {
            // All three Game ratio flags are derived from one string. Setting any of them true
            // turns the others false through the notifications raised in SelectGameModeRatio.
            get => string.Equals(_selectedGameModeRatio, Ratio16v9Value, StringComparison.Ordinal);
            set
            {
                // A false assignment, such as a radio button sends when another one is chosen, is
                // ignored, so the ratio can never become unset.
                if (value) SelectGameModeRatio(Ratio16v9Value);
            }
        }

        public bool Ratio32v9Enabled
        {
            get => string.Equals(_selectedGameModeRatio, Ratio32v9Value, StringComparison.Ordinal);
            set
            {
                if (value) SelectGameModeRatio(Ratio32v9Value);
            }
        }

        public bool Ratio48v9Enabled
        {
            get => string.Equals(_selectedGameModeRatio, Ratio48v9Value, StringComparison.Ordinal);
            set
            {
                if (value) SelectGameModeRatio(Ratio48v9Value);
            }
        }

        private void SelectGameModeRatio(string ratio)
        {
            // Choosing the current ratio again returns early and skips both the geometry update
            // and the settings write.
            if (string.Equals(_selectedGameModeRatio, ratio, StringComparison.Ordinal))
                return;

            _selectedGameModeRatio = ratio;
            OnPropertyChanged(nameof(Ratio16v9Enabled));
            OnPropertyChanged(nameof(Ratio32v9Enabled));
            OnPropertyChanged(nameof(Ratio48v9Enabled));
            // Recomputes the Game preview width and Left. For 48:9 the width is 720 units and Left
            // is (968 - 720) / 2 = 124.
            UpdateGameScreen2Dimensions();
            // Writes the ratio to user settings, except during construction.
            SaveGameModeRatio();
        }

        /// <summary>
        /// The defaults match a 16:9 primary screen: 240x135 centered on the 968x424 canvas gives
        /// Left 364 and Top 144, and a 480-wide 32:9 Game preview centers at Left 244.
        /// InitializeMainScreenVisualDimensions overwrites them.
        /// </summary>
        private int _mainScreenVisualWidth = MainScreenDefaultVisualWidth;
        private int _mainScreenVisualHeight = MainScreenDefaultVisualHeight;
        private int _mainScreenCanvasLeft = 364;
        private int _mainScreenCanvasTop = 144;
        private int _gameScreen2VisualWidth = 480;
        private int _gameScreen2CanvasLeft = 244;
        private int _gameMainScreenCanvasTop = GameModeMainScreenCanvasTop;
        /// <summary>
        /// Anchor ratio for custom layouts. It stays 16:9 until the primary screen is read, either
        /// by InitializeMainScreenVisualDimensions or lazily by EnsureCustomAnchorRatioResolved.
        /// </summary>
        private int _customAnchorRatioWidth = 16;
        private int _customAnchorRatioHeight = 9;
        private bool _isCustomAnchorRatioResolved;

        /// <summary>
        /// Width (in Canvas units) of the main screen visual.
        /// Set once at load; does not change after display detection.
        /// </summary>
        public int MainScreenVisualWidth
        {
            get => _mainScreenVisualWidth;
            private set => SetProperty(ref _mainScreenVisualWidth, value);
        }

        /// <summary>
        /// Height (in Canvas units) of the main screen visual.
        /// </summary>
        public int MainScreenVisualHeight
        {
            get => _mainScreenVisualHeight;
            private set => SetProperty(ref _mainScreenVisualHeight, value);
        }

        /// <summary>
        /// Canvas.Left position of the main screen visual, centered horizontally.
        /// </summary>
        public int MainScreenCanvasLeft
        {
            get => _mainScreenCanvasLeft;
            private set => SetProperty(ref _mainScreenCanvasLeft, value);
        }

        /// <summary>
        /// Canvas.Top position of the main screen visual, vertically centered.
        /// </summary>
        public int MainScreenCanvasTop
        {
            get => _mainScreenCanvasTop;
            private set => SetProperty(ref _mainScreenCanvasTop, value);
        }

        // Work mode always uses 1920x1080 synthetic sides.
        // Shared 16:9 visual preview size: 25% of the 960x540 logical synthetic display.
        public int SideScreenVisualWidth => MainScreenDefaultVisualWidth;

        public int SideScreenVisualHeight => MainScreenDefaultVisualHeight;

        // Center the Work Mode main and both synthetic side previews inside one shared canvas.
        public int WorkMainScreenCanvasTop => (WorkGameCanvasHeight - MainScreenVisualHeight) / 2;
        public int WorkSideScreenCanvasTop => (WorkGameCanvasHeight - SideScreenVisualHeight) / 2;
        /// <summary>
        /// With the 16:9 defaults, the left side preview sits at 364 - 8 - 240 = 116 and the right
        /// one at 364 + 240 + 8 = 612, both at top (404 - 135) / 2 = 134.
        /// </summary>
        public int WorkLeftScreenCanvasLeft => MainScreenCanvasLeft - PreviewScreenGap - SideScreenVisualWidth;
        public int WorkRightScreenCanvasLeft => MainScreenCanvasLeft + MainScreenVisualWidth + PreviewScreenGap;

        /// <summary>
        /// Width of the GameMode synthetic preview. The generator uses the selected
        /// ratio to determine native pixel dimensions while the preview maximizes horizontal space.
        /// </summary>
        public int GameScreen2VisualWidth
        {
            get => _gameScreen2VisualWidth;
            private set => SetProperty(ref _gameScreen2VisualWidth, value);
        }

        /// <summary>
        /// Height of the GameMode preview.
        /// </summary>
        public int GameScreen2VisualHeight => MainScreenDefaultVisualHeight;

        /// <summary>
        /// Horizontal anchor of the GameMode synthetic visual within the main canvas.
        /// Stored as the visual Left coordinate (half-width padding from the edge).
        /// </summary>
        public int GameScreen2CanvasLeft
        {
            get => _gameScreen2CanvasLeft;
            private set => SetProperty(ref _gameScreen2CanvasLeft, value);
        }

        /// <summary>
        /// Canvas.Top anchor of the GameMode main screen.
        /// Stored as the visual Top coordinate.
        /// </summary>
        public int GameMainScreenCanvasTop
        {
            get => _gameMainScreenCanvasTop;
            private set => SetProperty(ref _gameMainScreenCanvasTop, value);
        }


        /// <summary>
        /// Canvas.Top anchor of the GameMode synthetic visual (above MainScreen).
        /// </summary>
        public int GameScreen2CanvasTop => GameMainScreenCanvasTop - GameScreen2VisualHeight - PreviewScreenGap;

        /// <summary>
        /// Recomputed on every read from the anchor ratio; the first read may query the primary
        /// screen through EnsureCustomAnchorRatioResolved. Every custom geometry property below
        /// derives from it, which is why NotifyPreviewGeometryChanged raises them all together.
        /// </summary>
        internal CustomLayoutRect CustomAnchorRect
        {
            get
            {
                EnsureCustomAnchorRatioResolved();
                return CustomLayoutGeometry.CreateAnchorRect(
                    _customAnchorRatioWidth,
                    _customAnchorRatioHeight);
            }
        }

        /// <summary>
        /// The logical anchor size times 15 gives canvas units. The container properties below add
        /// 12 units on each side, so a screen 240 units wide gets a 264-wide container whose Left
        /// is 12 less.
        /// </summary>
        public double CustomMainScreenVisualWidth =>
            CustomAnchorRect.Width * MainScreenPixelsPerRatioUnit;

        public double CustomMainScreenVisualHeight =>
            CustomAnchorRect.Height * MainScreenPixelsPerRatioUnit;

        public double CustomMainScreenCanvasLeft => ToCustomCanvasLeft(CustomAnchorRect.Left);

        public double CustomMainScreenCanvasTop => ToCustomCanvasTop(CustomAnchorRect.Top);

        public double CustomMainContainerWidth => CustomMainScreenVisualWidth + CustomMainContainerPadding * 2;

        public double CustomMainContainerHeight => CustomMainScreenVisualHeight + CustomMainContainerPadding * 2;

        public double CustomMainContainerCanvasLeft => CustomMainScreenCanvasLeft - CustomMainContainerPadding;

        public double CustomMainContainerCanvasTop => CustomMainScreenCanvasTop - CustomMainContainerPadding;

        /// <summary>
        /// Converts logical grid coordinates to canvas coordinates by subtracting the grid origin
        /// and scaling by 15. One logical unit to the right of GridLeft maps to canvas 15.
        /// </summary>
        internal static double ToCustomCanvasLeft(double logicalLeft) =>
            (logicalLeft - CustomLayoutGeometry.GridLeft) * MainScreenPixelsPerRatioUnit;

        internal static double ToCustomCanvasTop(double logicalTop) =>
            (logicalTop - CustomLayoutGeometry.GridTop) * MainScreenPixelsPerRatioUnit;

        /// <summary>
        /// The flag is set before the read, so a failure is not retried on later reads and the 16:9
        /// default stays. A non-positive ratio also keeps the default.
        /// </summary>
        private void EnsureCustomAnchorRatioResolved()
        {
            if (_isCustomAnchorRatioResolved)
                return;

            _isCustomAnchorRatioResolved = true;
            try
            {
                var primaryScreen = GetPrimaryScreenMetadata();
                if (primaryScreen.RatioWidth > 0 && primaryScreen.RatioHeight > 0)
                {
                    _customAnchorRatioWidth = primaryScreen.RatioWidth;
                    _customAnchorRatioHeight = primaryScreen.RatioHeight;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[DisplayWidgetCenter::EnsureCustomAnchorRatioResolved] Failed to read the primary screen ratio, using 16:9. Error: " + ex.Message);
            }
        }

        private bool _isButtonEnabled;

        /// <summary>
        /// True when a non-ExtendMode button is currently selected,
        /// gating the Apply button and the wallpaper settings section.
        /// </summary>
        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set => SetProperty(ref _isButtonEnabled, value);
        }

        private bool _isModeTabBarVisible;

        // Slides out the 3-tab bar, kept separate from IsButtonEnabled so the
        // right-side content stays fixed at the collapsed layout's position.
        public bool IsModeTabBarVisible
        {
            get => _isModeTabBarVisible;
            set => SetProperty(ref _isModeTabBarVisible, value);
        }

        /// <summary>
        /// Screen is the tab shown by default. SetCurrentModeEnableFlag switches back to it on
        /// every mode selection.
        /// </summary>
        private bool _isScreenTabSelected = true;

        /// <summary>Whether the Screen tab (main virtual screen panel) is shown.</summary>
        public bool IsScreenTabSelected
        {
            get => _isScreenTabSelected;
            set
            {
                // Only a true assignment clears the other two tabs. Assigning false changes
                // nothing else, so deselecting alone can leave no tab selected.
                if (SetProperty(ref _isScreenTabSelected, value))
                {
                    if (value)
                    {
                        IsWallpaperTabSelected = false;
                        IsConfigTabSelected = false;
                    }
                }
            }
        }

        private bool _isWallpaperTabSelected;

        /// <summary>Whether the Wallpaper tab (background wallpaper panel) is shown.</summary>
        public bool IsWallpaperTabSelected
        {
            get => _isWallpaperTabSelected;
            set
            {
                // An unchanged value returns early, so selecting the tab again does not restart
                // the wallpaper scan.
                if (!SetProperty(ref _isWallpaperTabSelected, value))
                    return;

                if (value)
                {
                    IsScreenTabSelected = false;
                    IsConfigTabSelected = false;
                    // Opening the tab starts a fresh background scan of presets, the custom
                    // library and the current mode's saved wallpaper. Leaving it cancels any scan
                    // in progress, which also clears the loading flags.
                    BeginWallpaperLoad();
                }
                else
                {
                    CancelWallpaperLoad();
                }
            }
        }

        private bool _isWallpaperLoading;

        /// <summary>
        /// True from BeginWallpaperLoad until the matching scan finishes or CancelWallpaperLoad
        /// runs.
        /// </summary>
        public bool IsWallpaperLoading
        {
            get => _isWallpaperLoading;
            private set => SetProperty(ref _isWallpaperLoading, value);
        }

        private bool _isConfigTabSelected;

        /// <summary>Whether the Config tab (advanced settings panel) is shown.</summary>
        public bool IsConfigTabSelected
        {
            get => _isConfigTabSelected;
            set
            {
                if (SetProperty(ref _isConfigTabSelected, value))
                {
                    if (value)
                    {
                        IsScreenTabSelected = false;
                        IsWallpaperTabSelected = false;
                        // Reloads the three advanced toggles from the selected mode's profile
                        // every time the tab opens. Nothing is loaded for ExtendMode.
                        LoadSelectedModeProfileSection(ModeProfileSection.Advanced);
                    }
                }
            }
        }

        private bool _mouseFollowEnabled;

        /// <summary>
        /// The three advanced toggles share one pattern. A real change outside construction and
        /// profile loading saves the whole advanced section for the selected mode, pushes the
        /// single value to the runtime without awaiting it, and records ON or OFF telemetry tagged
        /// with the mode.
        /// </summary>
        public bool MouseFollowEnabled
        {
            get => _mouseFollowEnabled;
            set
            {
                if (SetProperty(ref _mouseFollowEnabled, value) && !_isInitializing && !_isLoadingModeProfile)
                {
                    PersistSelectedModeProfile(ModeProfileSection.Advanced);
                    // Fire-and-forget; ApplyMouseFollowIncrementallyAsync catches and logs its own
                    // failures.
                    _ = ApplyMouseFollowIncrementallyAsync(value);
                    SendPreferenceCloudEvent("Mouse Follow", value);
                }
            }
        }

        private bool _mouseMoveEffectEnabled = true;

        public bool MouseMoveEffectEnabled
        {
            get => _mouseMoveEffectEnabled;
            set
            {
                if (SetProperty(ref _mouseMoveEffectEnabled, value) && !_isInitializing && !_isLoadingModeProfile)
                {
                    PersistSelectedModeProfile(ModeProfileSection.Advanced);
                    _ = ApplyMouseMovementEffectIncrementallyAsync(value);
                    SendPreferenceCloudEvent("Mouse Movement Effect", value);
                }
            }
        }

        private void InitializeUserSettings()
        {
            // Assigns the field directly, so no ratio notifications are raised here.
            // InitializeMainScreenVisualDimensions later calls UpdateGameScreen2Dimensions, which
            // applies the loaded value to the Game preview.
            _selectedGameModeRatio = VirtualScreenUserSettingsStore.LoadGameModeRatio();
        }

        private void SaveGameModeRatio()
        {
            // Nothing is written back to settings during construction.
            if (_isInitializing)
                return;

            VirtualScreenUserSettingsStore.SaveGameModeRatio(GetSelectedGameModeRatio());
        }

        private string GetSelectedGameModeRatio()
        {
            return _selectedGameModeRatio;
        }

        /// <summary>
        /// Uses _selectedMode at the time of the call, and sends nothing for ExtendMode because it
        /// has no profile. Coordinator exceptions are logged rather than rethrown, since callers
        /// discard the task.
        /// </summary>
        private async Task ApplyMouseFollowIncrementallyAsync(bool enabled)
        {
            try
            {
                if (!TryGetModeProfileMode(_selectedMode, out ModeProfileMode modeProfileMode))
                {
                    return;
                }

                await _runtimeCoordinator.ApplyMouseFollowIncrementallyAsync(
                    modeProfileMode,
                    enabled);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ApplyMouseFollowIncrementallyAsync] Failed to update Mouse Follow: " + ex);
            }
        }

        /// <summary>
        /// False while a temporary preview is active, as set by UpdateTemporaryPreviewState. It
        /// also gates CanPreviewWallpaper.
        /// </summary>
        public bool AreVirtualScreenSettingsEnabled
        {
            get => _areVirtualScreenSettingsEnabled;
            private set => SetProperty(ref _areVirtualScreenSettingsEnabled, value);
        }

        private bool _areVirtualScreenSettingsEnabled = true;

        private string _screenPreviewCountdownText;

        /// <summary>
        /// Holds a countdown such as "5s" while a screen preview runs, otherwise null. The
        /// wallpaper countdown below follows the same rule for wallpaper previews.
        /// </summary>
        public string ScreenPreviewCountdownText
        {
            get => _screenPreviewCountdownText;
            private set => SetProperty(ref _screenPreviewCountdownText, value);
        }

        private string _wallpaperPreviewCountdownText;

        public string WallpaperPreviewCountdownText
        {
            get => _wallpaperPreviewCountdownText;
            private set => SetProperty(ref _wallpaperPreviewCountdownText, value);
        }

        private async Task ApplyMouseMovementEffectIncrementallyAsync(bool enabled)
        {
            try
            {
                if (!TryGetModeProfileMode(_selectedMode, out ModeProfileMode modeProfileMode))
                {
                    return;
                }

                await _runtimeCoordinator.ApplyMouseMovementEffectIncrementallyAsync(
                    modeProfileMode,
                    enabled);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ApplyMouseMovementEffectIncrementallyAsync] Failed to update Mouse Movement Effect: " + ex);
            }
        }

        private bool _lowPowerModeEnabled;

        public bool LowPowerModeEnabled
        {
            get => _lowPowerModeEnabled;
            set
            {
                if (SetProperty(ref _lowPowerModeEnabled, value) && !_isInitializing && !_isLoadingModeProfile)
                {
                    PersistSelectedModeProfile(ModeProfileSection.Advanced);
                    _ = ApplyLowPowerModeIncrementallyAsync(value);
                    SendPreferenceCloudEvent("Low Power Mode", value);
                }
            }
        }

        private async Task ApplyLowPowerModeIncrementallyAsync(bool enabled)
        {
            try
            {
                if (!TryGetModeProfileMode(_selectedMode, out ModeProfileMode modeProfileMode))
                {
                    return;
                }

                await _runtimeCoordinator.ApplyLowPowerModeIncrementallyAsync(
                    modeProfileMode,
                    enabled);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ApplyLowPowerModeIncrementallyAsync] Failed to update Low Power Mode: " + ex);
            }
        }

        /// <summary>
        /// Counts one occurrence of a feature event with the month date type. Feature names get the
        /// prefix "VirtualScreen ", so "Mode" is reported as "VirtualScreen Mode".
        /// </summary>
        private static void SendVirtualScreenCloudEvent(string feature, string value, string detail)
        {
            AppEventManager.Instance.SendCountEvent(
                DateType.Month,
                CloudEventName.CloudEventSeries,
                CloudEventName.CloudEventModelName,
                "VirtualScreen " + feature,
                value,
                detail,
                1);
        }

        /// <summary>
        /// Reports the new ON or OFF value with the currently selected mode, for example "Low Power
        /// Mode", "ON", "Game".
        /// </summary>
        private void SendPreferenceCloudEvent(string preference, bool enabled)
        {
            SendVirtualScreenCloudEvent(
                preference,
                enabled ? "ON" : "OFF",
                ToCloudEventModeName(_selectedMode));
        }

        /// <summary>
        /// Reports the wallpaper as the UI currently holds it, not as stored. A preset sends its
        /// file name without extension as detail; custom and off send an empty detail.
        /// CreateCurrentWallpaperSettings turns Preset or Custom with no selected row into Off, so
        /// that case is reported as Off.
        /// </summary>
        private void SendWallpaperCloudEvent()
        {
            WallpaperSettings wallpaper = CreateCurrentWallpaperSettings();
            switch (wallpaper.Source)
            {
                case ModeProfileWallpaperSource.Preset:
                    SendVirtualScreenCloudEvent("Wallpaper", WallpaperSourcePreset, Path.GetFileNameWithoutExtension(wallpaper.Selection));
                    break;
                case ModeProfileWallpaperSource.Custom:
                    SendVirtualScreenCloudEvent("Wallpaper", WallpaperSourceCustom, "");
                    break;
                default:
                    SendVirtualScreenCloudEvent("Wallpaper", WallpaperSourceOff, "");
                    break;
            }
        }


        /// <summary>
        /// Short mode names for telemetry. Default has no case and reports its enum name.
        /// </summary>
        private static string ToCloudEventModeName(VirtualScreenMode mode)
        {
            switch (mode)
            {
                case VirtualScreenMode.ExtendMode:
                    return "Extend";
                case VirtualScreenMode.WorkMode:
                    return "Work";
                case VirtualScreenMode.GameMode:
                    return "Game";
                case VirtualScreenMode.Custom1Mode:
                    return "Custom1";
                case VirtualScreenMode.Custom2Mode:
                    return "Custom2";
                default:
                    return mode.ToString();
            }
        }

        /// <summary>
        /// The only values SelectedWallpaperSource accepts; its setter rejects any other string.
        /// </summary>
        private const string WallpaperSourceOff = "Off";
        private const string WallpaperSourcePreset = "Preset";
        private const string WallpaperSourceCustom = "Custom";
        /// <summary>
        /// The legacy folder is relative to the program data folder and is migrated into the preset
        /// payload folder before each scan. The runtime path is relative to the app folder and is
        /// the first fallback tried.
        /// </summary>
        private const string LegacyPresetWallpaperRelativeFolderPath =
            @"VirtualScreen\Wallpaper";
        private const string PresetWallpaperRuntimeRelativeFolderPath =
            @"VirtualScreen\Wallpaper";
        /// <summary>
        /// Relative path searched under the app folder and up to seven of its parents when the
        /// payload folder is missing.
        /// </summary>
        private const string PresetWallpaperSourceRelativeFolderPath =
            @"Pages\VirtualScreenSettings\Asset\Wallpaper";
        /// <summary>
        /// Accepted wallpaper shape is width over height within 0.05 of 2.0. So 3840x1920 and
        /// 4096x2000 (2.048) pass, while 3840x2160 (1.78) fails.
        /// </summary>
        private const double WallpaperAspectRatio = 2.0;
        private const double WallpaperAspectRatioTolerance = 0.05;

        private bool _isWallpaperEnabled = true;

        private string _selectedWallpaperSource = WallpaperSourcePreset;

        /// <summary>
        /// Last Preset/Custom source selected by the user. Turning Wallpaper off and
        /// back on restores this source instead of the first available source.
        /// </summary>
        private string _lastActiveWallpaperSource = WallpaperSourcePreset;

        /// <summary>
        /// Master switch for Virtual Screen background wallpaper.
        /// Turning it off sends wallpaperMode=Off; turning it back on restores Preset/Custom.
        /// Advanced options such as Low Power Mode remain available while it is off.
        /// </summary>
        public bool IsWallpaperEnabled
        {
            get => _isWallpaperEnabled;
            set
            {
                // Turning wallpaper on is refused when there are neither presets nor custom
                // images, so the switch snaps back to false.
                var requestedValue = value;
                if (requestedValue && GetAvailableWallpaperSource(_lastActiveWallpaperSource) == WallpaperSourceOff)
                {
                    requestedValue = false;
                }

                // On enable, the remembered Preset or Custom source is restored if it still has
                // rows, otherwise another source is chosen. On disable, the current non-Off source
                // is remembered first so a later enable returns to it.
                if (SetProperty(ref _isWallpaperEnabled, requestedValue))
                {
                    if (_isWallpaperEnabled)
                    {
                        SelectedWallpaperSource = GetAvailableWallpaperSource(_lastActiveWallpaperSource);
                    }
                    else
                    {
                        if (_selectedWallpaperSource != WallpaperSourceOff)
                        {
                            _lastActiveWallpaperSource = _selectedWallpaperSource;
                        }
                        SelectedWallpaperSource = WallpaperSourceOff;
                    }

                    // Preview availability depends on this flag even when SelectedWallpaperSource
                    // itself did not change.
                    NotifyWallpaperPreviewAvailabilityChanged();
                }
            }
        }

        /// <summary>
        /// Selected wallpaper behavior. The Apply switch is the single wallpaper switch:
        /// Off, Preset, or Custom.
        /// </summary>
        public string SelectedWallpaperSource
        {
            get => _selectedWallpaperSource;
            set
            {
                // Unknown strings, and Preset when there are no preset rows, are dropped silently
                // and the previous source stays.
                if (value != WallpaperSourceOff &&
                    value != WallpaperSourcePreset &&
                    value != WallpaperSourceCustom)
                {
                    return;
                }

                if (value == WallpaperSourcePreset && !IsPresetWallpaperAvailable)
                {
                    return;
                }

                if (SetProperty(ref _selectedWallpaperSource, value))
                {
                    // Switching to Custom with nothing selected picks the first library row, which
                    // saves that row together with the source.
                    if (value == WallpaperSourceCustom &&
                        SelectedCustomWallpaperItem == null &&
                        CustomWallpaperItems.Count > 0)
                    {
                        SelectedCustomWallpaperItem = CustomWallpaperItems[0];
                    }

                    OnPropertyChanged(nameof(IsWallpaperOffSelected));
                    OnPropertyChanged(nameof(IsPresetWallpaperSelected));
                    OnPropertyChanged(nameof(IsCustomWallpaperSelected));
                    // Row highlight flags depend on both the source and the selected row, so both
                    // lists are refreshed on every source change.
                    UpdatePresetSelectionFlags();
                    UpdateCustomSelectionFlags();

                    // Saves only user changes. During construction, profile loading or a wallpaper
                    // scan in progress, the selection is not saved.
                    if (!_isInitializing && !_isLoadingModeProfile)
                    {
                        PersistSelectedModeProfile(ModeProfileSection.Wallpaper);
                    }

                    NotifyWallpaperPreviewAvailabilityChanged();
                }
            }
        }

        /// <summary>
        /// The three Is...Selected flags are radio-style views of SelectedWallpaperSource; false
        /// assignments are ignored.
        /// </summary>
        public bool IsWallpaperOffSelected
        {
            get => SelectedWallpaperSource == WallpaperSourceOff;
            set
            {
                if (value)
                {
                    SelectedWallpaperSource = WallpaperSourceOff;
                }
            }
        }

        public bool IsPresetWallpaperSelected
        {
            get => SelectedWallpaperSource == WallpaperSourcePreset;
            set
            {
                if (value && IsPresetWallpaperAvailable)
                {
                    SelectedWallpaperSource = WallpaperSourcePreset;
                }
            }
        }

        public bool IsCustomWallpaperSelected
        {
            get => SelectedWallpaperSource == WallpaperSourceCustom;
            set
            {
                if (value)
                {
                    SelectedWallpaperSource = WallpaperSourceCustom;
                }
            }
        }

        private CustomWallpaperItem _selectedCustomWallpaperItem;

        public CustomWallpaperItem SelectedCustomWallpaperItem
        {
            get => _selectedCustomWallpaperItem;
            set
            {
                // A change also raises the derived path, image, presence and file-name properties,
                // which have no setters of their own.
                if (SetProperty(ref _selectedCustomWallpaperItem, value))
                {
                    OnPropertyChanged(nameof(SelectedCustomWallpaperPath));
                    OnPropertyChanged(nameof(SelectedCustomWallpaperImageSource));
                    OnPropertyChanged(nameof(HasSelectedCustomWallpaper));
                    OnPropertyChanged(nameof(SelectedCustomWallpaperFileName));
                    UpdateCustomSelectionFlags();

                    // Saved only while Custom is the active source, so browsing custom rows under
                    // another source leaves the profile alone.
                    if (SelectedWallpaperSource == WallpaperSourceCustom &&
                        !_isInitializing && !_isLoadingModeProfile)
                    {
                        PersistSelectedModeProfile(ModeProfileSection.Wallpaper);
                    }

                    NotifyWallpaperPreviewAvailabilityChanged();
                }
            }
        }

        /// <summary>
        /// Empty string rather than null when nothing is selected.
        /// </summary>
        public string SelectedCustomWallpaperPath => SelectedCustomWallpaperItem?.FilePath ?? string.Empty;

        public System.Windows.Media.Imaging.BitmapSource SelectedCustomWallpaperImageSource =>
            SelectedCustomWallpaperItem?.ThumbnailSource;

        public bool HasSelectedCustomWallpaper => SelectedCustomWallpaperItem != null;

        public string SelectedCustomWallpaperFileName =>
            HasSelectedCustomWallpaper
                ? SelectedCustomWallpaperItem.DisplayName
                : "No file selected";

        /// <summary>
        /// Filled by LoadWallpaperInBackgroundAsync. Preset rows whose thumbnail fails or whose
        /// image is not 2:1 are removed again as thumbnails arrive.
        /// </summary>
        public ObservableCollection<WallpaperPresetItem> WallpaperPresetItems { get; } = new ObservableCollection<WallpaperPresetItem>();

        public ObservableCollection<CustomWallpaperItem> CustomWallpaperItems { get; } = new ObservableCollection<CustomWallpaperItem>();

        /// <summary>
        /// Last selected preset item.
        /// </summary>
        private WallpaperPresetItem _selectedPresetWallpaperItem;

        public WallpaperPresetItem SelectedPresetWallpaperItem
        {
            get => _selectedPresetWallpaperItem;
            set
            {
                if (SetProperty(ref _selectedPresetWallpaperItem, value))
                {
                    UpdatePresetSelectionFlags();

                    // Same rule as for custom rows: a preset row change is saved only while Preset
                    // is the active source.
                    if (SelectedWallpaperSource == WallpaperSourcePreset &&
                        !_isInitializing && !_isLoadingModeProfile)
                    {
                        PersistSelectedModeProfile(ModeProfileSection.Wallpaper);
                    }

                    NotifyWallpaperPreviewAvailabilityChanged();
                }
            }
        }

        /// <summary>
        /// Checks only that preset rows exist. CanPreviewWallpaper also requires the selected row's
        /// thumbnail to be loaded and no temporary preview to be running.
        /// </summary>
        public bool IsPresetWallpaperAvailable => WallpaperPresetItems.Count > 0;
        public bool CanPreviewWallpaper => AreVirtualScreenSettingsEnabled && IsWallpaperEnabled && IsSelectedWallpaperThumbnailReady();

        /// <summary>
        /// Per-mode custom layout state: committed screens, at most one pending add placeholder,
        /// and at most one Performance Widget. BeginAddCustomScreen and CommitPendingCustomWidget
        /// enforce those limits.
        /// </summary>
        public ObservableCollection<CustomLayoutScreenItem> Custom1Screens { get; } = new ObservableCollection<CustomLayoutScreenItem>();
        public ObservableCollection<CustomLayoutScreenItem> Custom2Screens { get; } = new ObservableCollection<CustomLayoutScreenItem>();
        public ObservableCollection<CustomLayoutPendingScreenItem> Custom1PendingScreens { get; } = new ObservableCollection<CustomLayoutPendingScreenItem>();
        public ObservableCollection<CustomLayoutPendingScreenItem> Custom2PendingScreens { get; } = new ObservableCollection<CustomLayoutPendingScreenItem>();
        public ObservableCollection<CustomLayoutWidgetItem> Custom1Widgets { get; } = new ObservableCollection<CustomLayoutWidgetItem>();
        public ObservableCollection<CustomLayoutWidgetItem> Custom2Widgets { get; } = new ObservableCollection<CustomLayoutWidgetItem>();
        /// <summary>
        /// Edge options with a null host mean adding directly beside the main screen. They are
        /// built once in the constructor and refreshed by NotifyCustomLayoutAvailabilityChanged.
        /// </summary>
        public CustomLayoutAddScreenEdgeOption Custom1AddUpOption { get; }
        public CustomLayoutAddScreenEdgeOption Custom1AddDownOption { get; }
        public CustomLayoutAddScreenEdgeOption Custom1AddLeftOption { get; }
        public CustomLayoutAddScreenEdgeOption Custom1AddRightOption { get; }
        public CustomLayoutAddScreenEdgeOption Custom2AddUpOption { get; }
        public CustomLayoutAddScreenEdgeOption Custom2AddDownOption { get; }
        public CustomLayoutAddScreenEdgeOption Custom2AddLeftOption { get; }
        public CustomLayoutAddScreenEdgeOption Custom2AddRightOption { get; }

        public RelayCommand OpenSystemSettingsCommand { get; }
        public RelayCommand<string> ApplyCommand { get; }
        public RelayCommand<string> PreviewCommand { get; }
        public RelayCommand<CustomLayoutAddScreenEdgeOption> BeginAddScreenCommand { get; }
        public RelayCommand<CustomLayoutScreenItem> DeleteCustomScreenCommand { get; }
        public RelayCommand<CustomLayoutWidgetItem> DeleteCustomWidgetCommand { get; }
        public RelayCommand BrowseWallpaperCommand { get; }
        public RelayCommand ApplyBackgroundPreferenceCommand { get; }
        public RelayCommand PreviewBackgroundPreferenceCommand { get; }
        public RelayCommand SelectWallpaperOffCommand { get; }
        public RelayCommand SelectCustomWallpaperSourceCommand { get; }
        public RelayCommand<WallpaperPresetItem> SelectWallpaperPresetCommand { get; }
        public RelayCommand<CustomWallpaperItem> SelectCustomWallpaperCommand { get; }
        public RelayCommand<CustomWallpaperItem> DeleteCustomWallpaperCommand { get; }

        // Side ratios are probed in this order.
        private static readonly string[] CustomRatioCandidates = new[] { Ratio16v9Value, Ratio32v9Value, Ratio48v9Value, Ratio4v3Value, Ratio9v16Value };

        /// <summary>
        /// Raised with the mode enum name, such as "WorkMode", whenever a non-Extend mode is
        /// selected, so handlers can reset their preview scroll position.
        /// </summary>
        public event Action<string> PreviewScrollResetRequested;
        /// <summary>
        /// Production constructor. It uses the stored repository and wallpaper library and passes
        /// null runtime commands, so the default VirtualScreenRuntimeCommands is created. Only this
        /// path subscribes to hardware change events, and it does so after the chained constructor
        /// has set _onR1HardwareChanged.
        /// </summary>
        public VirtualScreenSettingsViewModel() :
            this(
                VirtualScreenUserSettingsStore.CreateModeProfileRepository(),
                VirtualScreenUserSettingsStore.CreateWallpaperLibrary(),
                null)
        {
            DwcEventBus.Instance.Subscribe(_onR1HardwareChanged);
        }

        /// <summary>
        /// The shorter constructors differ only in which dependencies they default: an empty
        /// wallpaper library, the shared preview coordinator, and a thumbnail provider for the
        /// current user.
        /// </summary>
        internal VirtualScreenSettingsViewModel(
            IModeProfileRepository modeProfileRepository,
            IVirtualScreenRuntimeCommands runtimeCommands) :
            this(modeProfileRepository, EmptyWallpaperLibrary.Instance, runtimeCommands)
        {
        }

        internal VirtualScreenSettingsViewModel(
            IModeProfileRepository modeProfileRepository,
            IWallpaperLibrary wallpaperLibrary,
            IVirtualScreenRuntimeCommands runtimeCommands) :
            this(
                modeProfileRepository,
                wallpaperLibrary,
                runtimeCommands,
                TemporaryPreviewCoordinatorProvider.Shared)
        {
        }

        internal VirtualScreenSettingsViewModel(
            IModeProfileRepository modeProfileRepository,
            IVirtualScreenRuntimeCommands runtimeCommands,
            TemporaryPreviewCoordinator temporaryPreviewCoordinator) :
            this(
                modeProfileRepository,
                EmptyWallpaperLibrary.Instance,
                runtimeCommands,
                temporaryPreviewCoordinator)
        {
        }

        internal VirtualScreenSettingsViewModel(
            IModeProfileRepository modeProfileRepository,
            IWallpaperLibrary wallpaperLibrary,
            IVirtualScreenRuntimeCommands runtimeCommands,
            TemporaryPreviewCoordinator temporaryPreviewCoordinator) :
            this(
                modeProfileRepository,
                wallpaperLibrary,
                runtimeCommands,
                temporaryPreviewCoordinator,
                WallpaperThumbnailProvider.CreateForCurrentUser())
        {
        }

        /// <summary>
        /// Full constructor. The repository, library, preview coordinator and thumbnail provider
        /// must be non-null; null runtime commands fall back to the default implementation.
        /// </summary>
        internal VirtualScreenSettingsViewModel(
            IModeProfileRepository modeProfileRepository,
            IWallpaperLibrary wallpaperLibrary,
            IVirtualScreenRuntimeCommands runtimeCommands,
            TemporaryPreviewCoordinator temporaryPreviewCoordinator,
            IWallpaperThumbnailProvider wallpaperThumbnailProvider)
        {
            _modeProfileRepository = modeProfileRepository ?? throw new ArgumentNullException(nameof(modeProfileRepository));
            _wallpaperLibrary = wallpaperLibrary ?? throw new ArgumentNullException(nameof(wallpaperLibrary));
            _runtimeCommands = runtimeCommands ?? new VirtualScreenRuntimeCommands();
            // These casts give null when the runtime does not support previews. Preview_Click and
            // PreviewBackgroundPreference_Click then log an error and stop.
            _screenPreviewRuntimeCommands = _runtimeCommands as IScreenPreviewRuntimeCommands;
            _wallpaperPreviewRuntimeCommands = _runtimeCommands as IWallpaperPreviewRuntimeCommands;
            _runtimeCoordinator = new ModeRuntimeCoordinator(_runtimeCommands);
            // Subscribed before anything here can apply a mode, so the Using badges follow every
            // coordinator change from the start.
            _runtimeCoordinator.AppliedModeChanged += OnAppliedModeChanged;
            _temporaryPreviewCoordinator = temporaryPreviewCoordinator ??
                throw new ArgumentNullException(nameof(temporaryPreviewCoordinator));
            _wallpaperThumbnailProvider = wallpaperThumbnailProvider ??
                throw new ArgumentNullException(nameof(wallpaperThumbnailProvider));
            _onR1HardwareChanged = (eventData) =>
            {
                _ = HandleR1HardwareChangedAsync(eventData);
            };
            Custom1AddUpOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom1ModeName, null, CustomLayoutSide.Up);
            Custom1AddDownOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom1ModeName, null, CustomLayoutSide.Down);
            Custom1AddLeftOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom1ModeName, null, CustomLayoutSide.Left);
            Custom1AddRightOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom1ModeName, null, CustomLayoutSide.Right);
            Custom2AddUpOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom2ModeName, null, CustomLayoutSide.Up);
            Custom2AddDownOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom2ModeName, null, CustomLayoutSide.Down);
            Custom2AddLeftOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom2ModeName, null, CustomLayoutSide.Left);
            Custom2AddRightOption = new CustomLayoutAddScreenEdgeOption(
                this, Custom2ModeName, null, CustomLayoutSide.Right);
            OpenSystemSettingsCommand = new RelayCommand(OpenSystemSettings_Click);
            ApplyCommand = new RelayCommand<string>(Apply_Click);
            PreviewCommand = new RelayCommand<string>(Preview_Click);
            BeginAddScreenCommand = new RelayCommand<CustomLayoutAddScreenEdgeOption>(BeginAddCustomScreen);
            DeleteCustomScreenCommand = new RelayCommand<CustomLayoutScreenItem>(DeleteCustomScreen);
            DeleteCustomWidgetCommand = new RelayCommand<CustomLayoutWidgetItem>(DeleteCustomWidget);
            BrowseWallpaperCommand = new RelayCommand(BrowseWallpaper_Click);
            ApplyBackgroundPreferenceCommand = new RelayCommand(ApplyBackgroundPreference_Click);
            // The only command with a CanExecute. NotifyWallpaperPreviewAvailabilityChanged asks
            // it to re-evaluate whenever an input to CanPreviewWallpaper changes.
            PreviewBackgroundPreferenceCommand = new RelayCommand(
                PreviewBackgroundPreference_Click,
                () => CanPreviewWallpaper);
            SelectWallpaperOffCommand = new RelayCommand(SelectWallpaperOff_Click);
            SelectCustomWallpaperSourceCommand = new RelayCommand(SelectCustomWallpaperSource_Click);
            SelectWallpaperPresetCommand = new RelayCommand<WallpaperPresetItem>(SelectWallpaperPreset);
            SelectCustomWallpaperCommand = new RelayCommand<CustomWallpaperItem>(SelectCustomWallpaper);
            DeleteCustomWallpaperCommand = new RelayCommand<CustomWallpaperItem>(DeleteCustomWallpaper);
            // Order matters. Custom layouts are validated against the anchor rect, which reads the
            // primary screen on first use. User settings must be loaded before
            // InitializeMainScreenVisualDimensions applies the Game ratio. All of this runs with
            // _isInitializing set, so no setter saves or activates anything.
            InitializeCustomLayoutItems();
            InitializeUserSettings();
            InitializeMainScreenVisualDimensions();
            // When the runtime closes, OnVirtualScreenClosed resets the page to ExtendMode.
            VirtualScreenIpcService.Instance.VirtualScreenClosed += OnVirtualScreenClosed;
            _isInitializing = false;
            // Subscribes to preview state and copies the current countdown and lock state at once,
            // since a shared preview may already be running.
            OnVirtualScreenLoaded();
        }

        /// <summary>
        /// Idempotent: the flag prevents a second subscription when the view raises Loaded after
        /// the constructor already subscribed.
        /// </summary>
        public void OnVirtualScreenLoaded()
        {
            if (!_isTemporaryPreviewSubscribed)
            {
                _temporaryPreviewCoordinator.StateChanged += OnTemporaryPreviewStateChanged;
                _isTemporaryPreviewSubscribed = true;
            }
            UpdateTemporaryPreviewState();
        }

        /// <summary>
        /// Cancels any wallpaper scan and detaches from the shared preview coordinator so it stops
        /// calling into this instance. A later OnVirtualScreenLoaded subscribes again and
        /// resynchronizes.
        /// </summary>
        public void OnVirtualScreenUnloaded()
        {
            CancelWallpaperLoad();
            if (_isTemporaryPreviewSubscribed)
            {
                _temporaryPreviewCoordinator.StateChanged -= OnTemporaryPreviewStateChanged;
                _isTemporaryPreviewSubscribed = false;
            }
        }

        /// <summary>
        /// The coordinator may raise StateChanged off the UI thread, so the update is queued on the
        /// dispatcher when needed.
        /// </summary>
        private void OnTemporaryPreviewStateChanged()
        {
            if (Application.Current != null && Application.Current.Dispatcher != null &&
                !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke((Action)UpdateTemporaryPreviewState);
                return;
            }

            UpdateTemporaryPreviewState();
        }

        /// <summary>
        /// A running preview disables the settings. The remaining seconds appear only for the
        /// matching preview type; seven seconds left in a wallpaper preview gives "7s" for
        /// wallpaper and null for screen.
        /// </summary>
        private void UpdateTemporaryPreviewState()
        {
            AreVirtualScreenSettingsEnabled = !_temporaryPreviewCoordinator.IsActive;
            int? remainingSeconds = _temporaryPreviewCoordinator.RemainingSeconds;
            TemporaryPreviewType? previewType = _temporaryPreviewCoordinator.ActivePreviewType;
            ScreenPreviewCountdownText = remainingSeconds.HasValue &&
                previewType == TemporaryPreviewType.Screen
                    ? remainingSeconds.Value + "s"
                    : null;
            WallpaperPreviewCountdownText = remainingSeconds.HasValue &&
                previewType == TemporaryPreviewType.Wallpaper
                    ? remainingSeconds.Value + "s"
                    : null;
            NotifyWallpaperPreviewAvailabilityChanged();
        }

        // Read the primary screen's resolution and compute the main screen visual size:
        // 15 canvas units per ratio unit, capped at 480x424.
        private void InitializeMainScreenVisualDimensions()
        {
            // Any failure, including an unavailable primary screen or a zero dimension that makes
            // the divisor step throw, leaves every geometry property at its default.
            try
            {
                var primaryScreen = GetPrimaryScreenMetadata();

                // Worked example for 1920x1200: the 16:10 ratio gives 240x150, then Left (968 -
                // 240) / 2 = 364 and Top (424 - 150) / 2 = 137. The Max(..., 1) floors keep the
                // visual from shrinking to zero size.
                int visualWidth = primaryScreen.RatioWidth * MainScreenPixelsPerRatioUnit;
                int visualHeight = primaryScreen.RatioHeight * MainScreenPixelsPerRatioUnit;
                visualWidth = Math.Min(visualWidth, MainScreenMaxVisualWidth);
                visualHeight = Math.Min(visualHeight, MainScreenMaxVisualHeight);
                visualWidth = Math.Max(visualWidth, 1);
                visualHeight = Math.Max(visualHeight, 1);

                // Also settles the custom anchor ratio, so EnsureCustomAnchorRatioResolved will
                // not read the screen again.
                if (primaryScreen.RatioWidth > 0 && primaryScreen.RatioHeight > 0)
                {
                    _customAnchorRatioWidth = primaryScreen.RatioWidth;
                    _customAnchorRatioHeight = primaryScreen.RatioHeight;
                    _isCustomAnchorRatioResolved = true;
                }

                MainScreenVisualWidth  = visualWidth;
                MainScreenVisualHeight = visualHeight;
                MainScreenCanvasLeft   = (CanvasWidth - visualWidth) / 2;
                MainScreenCanvasTop    = (CanvasHeight - visualHeight) / 2;
                // Raised after all four base values are set, because the Work positions derive
                // from them and the custom positions from the anchor ratio just resolved.
                NotifyPreviewGeometryChanged();

                Log.Information("[DisplayWidgetCenter::InitializeMainScreenVisualDimensions] Primary screen ratio: " +
                    primaryScreen.RatioWidth + ":" + primaryScreen.RatioHeight +
                    ", visual size: " + visualWidth + "x" + visualHeight);

                // Anchor GameMode's main screen to a constant top Y.
                GameMainScreenCanvasTop = GameModeMainScreenCanvasTop;
                // GameScreen2CanvasTop has no setter, so its change is raised by hand.
                OnPropertyChanged(nameof(GameScreen2CanvasTop));

                UpdateGameScreen2Dimensions();

                // Custom item positions depend on the anchor rect resolved above, so every edge
                // option, screen and pending item re-evaluates.
                NotifyCustomLayoutStateChanged();
            }
            catch (Exception ex)
            {
                Log.Warning("[DisplayWidgetCenter::InitializeMainScreenVisualDimensions] Failed, using defaults. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Only the ratio width matters for the preview. Width is ratio units times 15 and Left
        /// centers it on the 968 canvas, so 16:9 gives 240 at 364 and 32:9 gives 480 at 244. The
        /// height stays at the fixed 135.
        /// </summary>
        private void UpdateGameScreen2Dimensions()
        {
            GetSyntheticSizeForRatio(
                _selectedGameModeRatio,
                out int ratioW,
                out int ratioH,
                out int hRes,
                out int vRes);

            int gameScreen2VisualWidth = ratioW * MainScreenPixelsPerRatioUnit;
            GameScreen2VisualWidth = gameScreen2VisualWidth;
            GameScreen2CanvasLeft  = (CanvasWidth - gameScreen2VisualWidth) / 2;
            OnPropertyChanged(nameof(GameScreen2CanvasTop));
        }

        /// <summary>
        /// Raises every computed geometry property that has no setter. A new derived Work, Game or
        /// custom property must be added here, or its bindings will not update.
        /// </summary>
        private void NotifyPreviewGeometryChanged()
        {
            OnPropertyChanged(nameof(WorkMainScreenCanvasTop));
            OnPropertyChanged(nameof(WorkSideScreenCanvasTop));
            OnPropertyChanged(nameof(WorkLeftScreenCanvasLeft));
            OnPropertyChanged(nameof(WorkRightScreenCanvasLeft));
            OnPropertyChanged(nameof(GameScreen2CanvasTop));
            OnPropertyChanged(nameof(CustomMainScreenVisualWidth));
            OnPropertyChanged(nameof(CustomMainScreenVisualHeight));
            OnPropertyChanged(nameof(CustomMainScreenCanvasLeft));
            OnPropertyChanged(nameof(CustomMainScreenCanvasTop));
            OnPropertyChanged(nameof(CustomMainContainerWidth));
            OnPropertyChanged(nameof(CustomMainContainerHeight));
            OnPropertyChanged(nameof(CustomMainContainerCanvasLeft));
            OnPropertyChanged(nameof(CustomMainContainerCanvasTop));
        }

        /// <summary>
        /// Search order: migrate the legacy folder, then use the payload folder whenever it exists,
        /// even if it holds no usable files. Fallback folders are tried only when the payload
        /// folder is missing; the first one with at least one asset wins, and otherwise the list is
        /// empty.
        /// </summary>
        private static List<WallpaperPresetAsset> GetWallpaperPresetAssets()
        {
            string presetFolderPath = GetWallpaperPresetFolderPath();
            // Migration runs on every scan, before the existence check on the payload folder.
            PresetWallpaperFolderMigrator.MigrateIfNeeded(
                GetLegacyWallpaperPresetFolderPath(),
                presetFolderPath);

            if (Directory.Exists(presetFolderPath))
            {
                return GetWallpaperPresetAssets(presetFolderPath);
            }

            // Blank entries are dropped and paths are compared case-insensitively, so each folder
            // is scanned at most once.
            var fallbackFolderPaths = GetWallpaperPresetFallbackFolderPaths()
                .Where(folderPath => !string.IsNullOrWhiteSpace(folderPath))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            foreach (var fallbackFolderPath in fallbackFolderPaths)
            {
                var fallbackAssets = GetWallpaperPresetAssets(fallbackFolderPath);
                if (fallbackAssets.Count > 0)
                {
                    Log.Information(
                        "[DisplayWidgetCenter::GetWallpaperPresetAssets] ProgramData preset wallpaper folder is missing. Loaded fallback folder: " +
                        fallbackFolderPath);
                    return fallbackAssets;
                }
            }

            Log.Warning(
                "[DisplayWidgetCenter::GetWallpaperPresetAssets] Preset wallpaper folder does not exist: " +
                presetFolderPath +
                ". Fallback folders searched: " +
                string.Join(", ", fallbackFolderPaths));
            return new List<WallpaperPresetAsset>();
        }

        /// <summary>
        /// Scans only the top level of one folder. Each file either resolves to an asset or is
        /// logged and skipped. An access, I/O or security failure returns an empty list for the
        /// whole folder, not a partial one.
        /// </summary>
        private static List<WallpaperPresetAsset> GetWallpaperPresetAssets(string presetFolderPath)
        {
            if (string.IsNullOrWhiteSpace(presetFolderPath) || !Directory.Exists(presetFolderPath))
            {
                return new List<WallpaperPresetAsset>();
            }

            try
            {
                var assets = new List<WallpaperPresetAsset>();
                foreach (var wallpaperFilePath in Directory.EnumerateFiles(
                    presetFolderPath,
                    "*",
                    SearchOption.TopDirectoryOnly))
                {
                    // version.txt is not a wallpaper and is skipped.
                    if (string.Equals(
                        Path.GetFileName(wallpaperFilePath),
                        "version.txt",
                        StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (string.Equals(
                        Path.GetExtension(wallpaperFilePath),
                        ".glb",
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // VirtualScreen wallpaper loading expects a flat image wallpaper,
                        // so GLB packages in the preset folder are skipped.
                        continue;
                    }

                    if (WallpaperPresetAssetLoader.TryResolve(
                        presetFolderPath,
                        wallpaperFilePath,
                        out var asset))
                    {
                        assets.Add(asset);
                    }
                    else
                    {
                        Log.Warning(
                            "[DisplayWidgetCenter::GetWallpaperPresetAssets] Skipped untrusted, unsupported, or unreadable preset wallpaper: " +
                            wallpaperFilePath);
                    }
                }

                // Sorting by file name, case-insensitively, fixes the row order and therefore the
                // "Preset N" numbers given when rows are built.
                return assets
                    .OrderBy(asset => Path.GetFileName(asset.FilePath), StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warning(
                    "[DisplayWidgetCenter::GetWallpaperPresetAssets] Failed to load preset wallpaper folder: " +
                    presetFolderPath +
                    ", error: " + ex);
                return new List<WallpaperPresetAsset>();
            }
            catch (IOException ex)
            {
                Log.Warning(
                    "[DisplayWidgetCenter::GetWallpaperPresetAssets] Failed to load preset wallpaper folder: " +
                    presetFolderPath +
                    ", error: " + ex);
                return new List<WallpaperPresetAsset>();
            }
            catch (SecurityException ex)
            {
                Log.Warning(
                    "[DisplayWidgetCenter::GetWallpaperPresetAssets] Failed to load preset wallpaper folder: " +
                    presetFolderPath +
                    ", error: " + ex);
                return new List<WallpaperPresetAsset>();
            }
        }

        /// <summary>
        /// Lazily yields the runtime folder under the app folder, then the source asset path under
        /// the app folder and up to seven of its ancestors, eight probes in all. It stops early at
        /// the drive root, where Parent is null, and yields nothing when the app folder path is
        /// blank.
        /// </summary>
        private static IEnumerable<string> GetWallpaperPresetFallbackFolderPaths()
        {
            string appFolderPath = CommonPathProvider.AppFolderPath;
            if (string.IsNullOrWhiteSpace(appFolderPath))
            {
                yield break;
            }

            yield return Path.Combine(
                appFolderPath,
                PresetWallpaperRuntimeRelativeFolderPath);

            var directory = new DirectoryInfo(appFolderPath);
            for (int i = 0; i < 8 && directory != null; i++)
            {
                yield return Path.Combine(
                    directory.FullName,
                    PresetWallpaperSourceRelativeFolderPath);
                directory = directory.Parent;
            }
        }

        private static string GetWallpaperPresetFolderPath()
        {
            return PresetWallpaperPackage.GetPayloadFolderPath();
        }

        /// <summary>
        /// Old location under the program data folder, read only by the migration step.
        /// </summary>
        private static string GetLegacyWallpaperPresetFolderPath()
        {
            return Path.Combine(
                CommonPathProvider.DWCInProgramDataFolderPath,
                LegacyPresetWallpaperRelativeFolderPath);
        }

        /// <summary>
        /// Unlike the other selection handlers, this one works even while wallpaper is disabled.
        /// </summary>
        private void SelectWallpaperOff_Click()
        {
            SelectedWallpaperSource = WallpaperSourceOff;
            Log.Information("[DisplayWidgetCenter::SelectWallpaperOff_Click] Selected wallpaper off.");
        }

        /// <summary>
        /// Clicks while wallpaper is disabled, or on a row whose thumbnail is not loaded yet, are
        /// ignored. The row is set before the source, so if Preset was already active the row
        /// change itself is saved; setting the source afterwards saves again with the new row.
        /// </summary>
        private void SelectWallpaperPreset(WallpaperPresetItem item)
        {
            if (!IsWallpaperEnabled || item == null || !item.IsThumbnailReady)
            {
                return;
            }

            SelectedPresetWallpaperItem = item;
            SelectedWallpaperSource = WallpaperSourcePreset;
            Log.Information("[DisplayWidgetCenter::SelectWallpaperPreset] Selected preset wallpaper: " + item.DisplayName);
        }

        /// <summary>
        /// Switching the source to Custom already selects the first custom row when none is
        /// selected. The check below covers the case where Custom was already the source, so that
        /// assignment changed nothing.
        /// </summary>
        private void SelectCustomWallpaperSource_Click()
        {
            if (!IsWallpaperEnabled)
            {
                return;
            }

            SelectedWallpaperSource = WallpaperSourceCustom;
            if (SelectedCustomWallpaperItem == null && CustomWallpaperItems.Count > 0)
            {
                SelectedCustomWallpaperItem = CustomWallpaperItems[0];
            }
            Log.Information("[DisplayWidgetCenter::SelectCustomWallpaperSource_Click] Selected custom wallpaper source.");
        }

        private void SelectCustomWallpaper(CustomWallpaperItem item)
        {
            if (!IsWallpaperEnabled || item == null || !item.IsThumbnailReady)
            {
                return;
            }

            SelectedCustomWallpaperItem = item;
            SelectedWallpaperSource = WallpaperSourceCustom;
            Log.Information("[DisplayWidgetCenter::SelectCustomWallpaper] Selected custom wallpaper: " + item.FilePath);
        }

        /// <summary>
        /// The deleted row's file name and the remaining selection's file name are captured before
        /// the library call, because a rescan replaces the row objects.
        /// </summary>
        private void DeleteCustomWallpaper(CustomWallpaperItem item)
        {
            if (item == null)
            {
                return;
            }

            string fileName = Path.GetFileName(item.FilePath);
            bool isSelectedItem = item == SelectedCustomWallpaperItem;
            string preferredFileName = (isSelectedItem ||
                SelectedCustomWallpaperItem == null)
                ? null
                : Path.GetFileName(SelectedCustomWallpaperItem.FilePath);

            // Wallpaper files are catalog assets; profile references are resolved by filename.
            // Deleting the file invalidates references while preserving Off and Preset references.
            try
            {
                // The library deletes the asset and receives the profile repository so stored
                // references to that file can be reset. A failure here returns before any UI or
                // runtime change.
                _wallpaperLibrary.Delete(fileName, _modeProfileRepository);
            }
            catch (Exception ex)
            {
                Log.Warning("[DisplayWidgetCenter::DeleteCustomWallpaper] Failed to delete custom wallpaper asset: " + fileName + ", error: " + ex);
                return;
            }

            if (IsWallpaperTabSelected)
            {
                // The actual asset scan and profile save are single-flight and observable.
                // Keep the removed row visible until that authoritative reconciliation completes.
                BeginWallpaperLoad();
            }
            else
            {
                // With the tab closed no scan runs, so the row is removed locally and the previous
                // selection is found again by file name. If the deleted row was the selection
                // there is no match, and the selection becomes null.
                CustomWallpaperItems.Remove(item);
                SelectedCustomWallpaperItem = CustomWallpaperItems.FirstOrDefault(
                    existing => string.Equals(
                        Path.GetFileName(existing.FilePath),
                        preferredFileName,
                        StringComparison.OrdinalIgnoreCase));
                if (isSelectedItem)
                {
                    // The selected file is gone, so wallpaper is switched off in the UI under the
                    // loading flag, which keeps these assignments from being saved to the profile.
                    // The previous flag value is restored afterwards.
                    bool previousLoadingState = _isLoadingModeProfile;
                    _isLoadingModeProfile = true;
                    try
                    {
                        IsWallpaperEnabled = false;
                        SelectedWallpaperSource = WallpaperSourceOff;
                    }
                    finally
                    {
                        _isLoadingModeProfile = previousLoadingState;
                    }
                }
            }
            Log.Information("[DisplayWidgetCenter::DeleteCustomWallpaper] Deleted custom wallpaper asset and reset referencing profiles: " + fileName);
            // Runs whether or not the tab is open. The runtime side of the deletion is handed to
            // the coordinator without awaiting its task.
            _ = _runtimeCoordinator.TurnOffDeletedCustomWallpaperAsync(fileName);
        }

        /// <summary>
        /// Opens a file picker for jpg, jpeg and png images, plus an all-files option. The chosen
        /// path goes through SetCustomWallpaperPath, which does its own checks.
        /// </summary>
        private void BrowseWallpaper_Click()
        {
            if (!IsWallpaperEnabled)
            {
                return;
            }

            var openFileDialog = new OpenFileDialog
            {
                Filter = VirtualScreenString.ImageFilesFilter_String + "|*.jpg;*.jpeg;*.png|" + VirtualScreenString.AllFilesFilter_String + "|*.*",
                Title = VirtualScreenString.SelectCustomBackgroundImage_String
            };

            if (openFileDialog.ShowDialog() == true)
            {
                SetCustomWallpaperPath(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Import pipeline. The file must exist and have a supported extension. An image not close
        /// to 2:1 must be cropped in MaterialCroppingWindow, and cancelling the crop abandons the
        /// import. The imported asset becomes the first custom row and the selected Custom
        /// wallpaper, then a rescan brings the rows in line with the library.
        /// </summary>
        public void SetCustomWallpaperPath(string filePath)
        {
            if (!IsSupportedWallpaperFile(filePath))
            {
                Log.Warning("[DisplayWidgetCenter::SetCustomWallpaperPath] Unsupported wallpaper file: " + filePath);
                return;
            }

            if (!IsWallpaperAspectRatioValid(filePath))
            {
                var cropWindow = new MaterialCroppingWindow(filePath)
                {
                    Owner = Application.Current.MainWindow
                };
                
                if (cropWindow.ShowDialog() == true && !string.IsNullOrEmpty(cropWindow.CroppedImagePath))
                {
                    filePath = cropWindow.CroppedImagePath;
                }
                else
                {
                    return;
                }
            }

            try
            {
                // Import errors are logged and the rows are left unchanged, since nothing in the
                // UI is touched before this call succeeds.
                WallpaperLibraryAsset asset = _wallpaperLibrary.Import(filePath);
                var item = new CustomWallpaperItem(asset.FullPath);
                CustomWallpaperItems.Insert(0, item);
                // These setters save through the usual rules before BeginWallpaperLoad raises the
                // loading flag.
                SelectedCustomWallpaperItem = item;
                SelectedWallpaperSource = WallpaperSourceCustom;
                IsWallpaperEnabled = true;
                // Restarts the scan so the rows match the library. The scan publishes results only
                // while the Wallpaper tab is open.
                BeginWallpaperLoad();
                Log.Information("[DisplayWidgetCenter::SetCustomWallpaperPath] Imported custom wallpaper asset: " + asset.FileName);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SetCustomWallpaperPath] Failed to import custom wallpaper: " + filePath + ", error: " + ex);
            }
        }

        /// <summary>
        /// Previews the wallpaper stored in the selected mode's profile, not the unsaved UI state,
        /// through the temporary preview coordinator. Preset maps to "PresetSkybox" and every other
        /// source to "CustomSkybox". A refused request is logged.
        /// </summary>
        private async void PreviewBackgroundPreference_Click()
        {
            // The same condition as the command's CanExecute, checked again when the handler runs.
            if (!CanPreviewWallpaper)
            {
                Log.Warning("[DisplayWidgetCenter::PreviewBackgroundPreference_Click] Wallpaper-only preview rejected because Wallpaper is Off or no wallpaper is selected.");
                return;
            }

            try
            {
                if (_wallpaperPreviewRuntimeCommands == null)
                {
                    Log.Error("[DisplayWidgetCenter::PreviewBackgroundPreference_Click] Wallpaper-only preview runtime command is unavailable.");
                    return;
                }

                // This button applies only to the mode currently opened in the UI.
                if (!TryGetModeProfileMode(_selectedMode, out ModeProfileMode modeProfileMode))
                {
                    return;
                }

                WallpaperSettings wallpaper = _modeProfileRepository.LoadWallpaper(modeProfileMode);
                // Called only as a check: it throws when a preset is missing or not 2:1, and the
                // catch below logs that instead of starting the preview.
                ResolveWallpaperSourcePath(wallpaper);
                string wallpaperMode = wallpaper.Source == ModeProfileWallpaperSource.Preset
                    ? "PresetSkybox"
                    : "CustomSkybox";

                if (await _temporaryPreviewCoordinator.TryStartWallpaperPreviewAsync(async () =>
                {
                    // The start is tracked so R1 removal handling can wait for it. Returning false
                    // reports to the coordinator that the runtime did not start.
                    if (!await TrackVirtualScreenOperation(_runtimeCommands.EnsureVirtualScreenRunningAsync()))
                    {
                        Log.Warning("[DisplayWidgetCenter::PreviewBackgroundPreference_Click] VirtualScreen is not running. Wallpaper-only preview was not sent.");
                        return false;
                    }

                    await _wallpaperPreviewRuntimeCommands.PreviewWallpaperAsync(
                        wallpaperMode,
                        wallpaper.Selection);
                    return true;
                }))
                {
                    Log.Information("[DisplayWidgetCenter::PreviewBackgroundPreference_Click] Wallpaper-only Temporary preview started. " +
                        "Mode: " + _selectedMode +
                        ", source: " + wallpaper.Source +
                        ", asset: " + wallpaper.Selection);
                }
                else
                {
                    Log.Warning("[DisplayWidgetCenter::PreviewBackgroundPreference_Click] Wallpaper-only Temporary preview request was rejected. " +
                        "Mode: " + _selectedMode +
                        ", source: " + wallpaper.Source +
                        ", asset: " + wallpaper.Selection);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::PreviewBackgroundPreference_Click] Wallpaper-only preview failed: " + ex);
            }
        }

        /// <summary>
        /// Call this after any change to the preview lock, the wallpaper switch, the source, the
        /// selected row or thumbnail readiness.
        /// </summary>
        private void NotifyWallpaperPreviewAvailabilityChanged()
        {
            OnPropertyChanged(nameof(CanPreviewWallpaper));
            PreviewBackgroundPreferenceCommand?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// If the selected mode is not the applied one, activation sends the whole profile snapshot
        /// and only telemetry is left to do. Otherwise the stored wallpaper is checked and pushed
        /// incrementally to the mode already applied.
        /// </summary>
        private async void ApplyBackgroundPreference_Click()
        {
            try
            {
                // Apply is the activation commit. It first activates the Mode editing implicitly,
                // then loads and validates the authoritative Wallpaper profile.
                if (await TryActivateDifferentModeAsync(_selectedMode))
                {
                    SendWallpaperCloudEvent();
                    return;
                }

                if (!TryGetModeProfileMode(_selectedMode, out ModeProfileMode modeProfileMode))
                {
                    return;
                }

                WallpaperSettings wallpaper = _modeProfileRepository.LoadWallpaper(modeProfileMode);
                // Throws for a custom image that is not 2:1, which ends the apply before anything
                // is sent; the catch below logs it.
                ValidateCustomWallpaperAspectRatio(wallpaper);
                await _runtimeCoordinator.ApplyWallpaperIncrementallyAsync(
                    modeProfileMode,
                    wallpaper);
                SendWallpaperCloudEvent();
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ApplyBackgroundPreference_Click] Error: " + ex);
            }
        }

        /// <summary>
        /// Off and Preset pass here unchecked. A custom path comes from the library and must pass
        /// the 2:1 check.
        /// </summary>
        private void ValidateCustomWallpaperAspectRatio(WallpaperSettings wallpaper)
        {
            if (wallpaper.Source != ModeProfileWallpaperSource.Custom)
            {
                return;
            }

            string wallpaperPath = ResolveWallpaperSourcePath(wallpaper);
            if (!IsWallpaperAspectRatioValid(wallpaperPath))
            {
                throw new InvalidDataException("The selected custom wallpaper has an unsupported aspect ratio.");
            }
        }

        /// <summary>
        /// Used when the selected mode has no profile. If presets exist, nothing changes. Without
        /// presets, the preset selection is cleared and the source falls back to Custom when the
        /// library has rows; otherwise wallpaper is switched off.
        /// </summary>
        private void NormalizeWallpaperSourceAfterInitialization()
        {
            if (IsPresetWallpaperAvailable)
            {
                return;
            }

            SelectedPresetWallpaperItem = null;
            if (CustomWallpaperItems.Count > 0)
            {
                _lastActiveWallpaperSource = WallpaperSourceCustom;
                SelectedWallpaperSource = WallpaperSourceCustom;
            }
            else
            {
                _lastActiveWallpaperSource = WallpaperSourceOff;
                IsWallpaperEnabled = false;
            }
        }

        /// <summary>
        /// Resolution order: the requested source if it has rows, then Preset, then Custom, then
        /// Off. For example, a remembered Custom with an empty library but presets available gives
        /// Preset.
        /// </summary>
        private string GetAvailableWallpaperSource(string requestedSource)
        {
            if (requestedSource == WallpaperSourcePreset && IsPresetWallpaperAvailable)
            {
                return WallpaperSourcePreset;
            }

            if (requestedSource == WallpaperSourceCustom && CustomWallpaperItems.Count > 0)
            {
                return WallpaperSourceCustom;
            }

            // When turning Wallpaper back on after an explicit Off, prefer the built-in
            // preset wallpapers before the local custom library.
            if (IsPresetWallpaperAvailable)
            {
                return WallpaperSourcePreset;
            }

            if (CustomWallpaperItems.Count > 0)
            {
                return WallpaperSourceCustom;
            }

            return WallpaperSourceOff;
        }

        /// <summary>
        /// A path with no directory part needs no folder and is left alone.
        /// </summary>
        private static void EnsureDirectoryForFile(string filePath)
        {
            string directoryPath = Path.GetDirectoryName(filePath);
            if (string.IsNullOrWhiteSpace(directoryPath))
            {
                return;
            }

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        private static bool IsSupportedWallpaperFile(string filePath)
        {
            return !string.IsNullOrWhiteSpace(filePath) &&
                   File.Exists(filePath) &&
                   WallpaperLibrary.HasSupportedImageExtension(filePath);
        }

        /// <summary>
        /// Opens a decoder with delayed creation and no caching to read the first frame's pixel
        /// size. Missing files, unsupported extensions, unreadable images and shapes outside 2:1
        /// within 0.05 all return false with a warning instead of throwing.
        /// </summary>
        private static bool IsWallpaperAspectRatioValid(string filePath)
        {
            if (!IsSupportedWallpaperFile(filePath))
            {
                Log.Warning("[DisplayWidgetCenter::IsWallpaperAspectRatioValid] Unsupported or missing wallpaper file: " + filePath);
                return false;
            }

            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(
                        stream,
                        BitmapCreateOptions.DelayCreation,
                        BitmapCacheOption.None);

                    // The zero-height check keeps the division below from producing infinity.
                    if (decoder.Frames.Count == 0 || decoder.Frames[0].PixelHeight <= 0)
                    {
                        Log.Warning("[DisplayWidgetCenter::IsWallpaperAspectRatioValid] Unable to read wallpaper dimensions: " + filePath);
                        return false;
                    }

                    BitmapFrame frame = decoder.Frames[0];
                    double ratio = (double)frame.PixelWidth / (double)frame.PixelHeight;
                    if (Math.Abs(ratio - WallpaperAspectRatio) > WallpaperAspectRatioTolerance)
                    {
                        Log.Warning("[DisplayWidgetCenter::IsWallpaperAspectRatioValid] Wallpaper ratio must be close to 2:1. " +
                            "File: " + filePath + ", width: " + frame.PixelWidth + ", height: " + frame.PixelHeight);
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[DisplayWidgetCenter::IsWallpaperAspectRatioValid] Failed to validate wallpaper: " + filePath + ", error: " + ex);
                return false;
            }
        }

        /// <summary>
        /// A row is highlighted only while its source is active, so switching to Off clears every
        /// highlight without forgetting the selected rows.
        /// </summary>
        private void UpdatePresetSelectionFlags()
        {
            foreach (WallpaperPresetItem item in WallpaperPresetItems)
            {
                item.IsSelected = SelectedWallpaperSource == WallpaperSourcePreset &&
                                  ReferenceEquals(item, SelectedPresetWallpaperItem);
            }
        }

        private void UpdateCustomSelectionFlags()
        {
            foreach (CustomWallpaperItem item in CustomWallpaperItems)
            {
                item.IsSelected = SelectedWallpaperSource == WallpaperSourceCustom &&
                                  ReferenceEquals(item, SelectedCustomWallpaperItem);
            }
        }


        /// <summary>
        /// Reloads only while the Wallpaper tab is open; opening the tab later starts a scan
        /// anyway.
        /// </summary>
        public void RefreshPresetWallpapers()
        {
            if (IsWallpaperTabSelected)
            {
                BeginWallpaperLoad();
            }
        }


        /// <summary>
        /// Token source of the current scan. CancelWallpaperLoad swaps it out atomically, so only
        /// one caller cancels and disposes it.
        /// </summary>
        private CancellationTokenSource _wallpaperLoadCancellation;
        /// <summary>
        /// Increased by every begin and every cancel. A queued UI callback whose captured value no
        /// longer matches is ignored.
        /// </summary>
        private long _wallpaperLoadGeneration;

        /// <summary>
        /// CancelWallpaperLoad raises the generation first, then this method raises it again and
        /// captures the result. Starting from 3, cancel makes it 4 and the new scan captures 5, so
        /// results tagged with an older value are discarded.
        /// </summary>
        private void BeginWallpaperLoad()
        {
            CancelWallpaperLoad();
            var cancellation = new CancellationTokenSource();
            _wallpaperLoadCancellation = cancellation;
            long generation = Interlocked.Increment(ref _wallpaperLoadGeneration);
            // The mode is captured so results for a mode the user has since left are dropped.
            var mode = _selectedMode;
            IsWallpaperLoading = true;
            // Selecting rows while material descriptors are still loading must not save a
            // preset path that is about to be discarded by the fresh asset-library snapshot.
            _isLoadingModeProfile = true;
            _ = LoadWallpaperInBackgroundAsync(
                mode,
                generation,
                cancellation.Token);
        }

        private void CancelWallpaperLoad()
        {
            var cancellation = Interlocked.Exchange(ref _wallpaperLoadCancellation, null);
            if (cancellation != null)
            {
                cancellation.Cancel();
                cancellation.Dispose();
            }
            // Invalidate any callback already queued on the UI thread, including the
            // successful completion callback, after its pre-await cancellation check.
            Interlocked.Increment(ref _wallpaperLoadGeneration);
            // Clears both flags even when no scan was running, which also ends the save
            // suppression that BeginWallpaperLoad set.
            IsWallpaperLoading = false;
            _isLoadingModeProfile = false;
        }

        /// <summary>
        /// Runs in three phases. It reads the profile, library list and preset assets on the thread
        /// pool, then publishes the rows and restores the saved selection on the UI thread, then
        /// loads thumbnails one at a time and removes rows whose images fail. Every UI step first
        /// checks IsCurrentWallpaperLoad, so a cancelled or superseded scan stops changing the
        /// collections.
        /// </summary>
        private async Task LoadWallpaperInBackgroundAsync(
            VirtualScreenMode mode,
            long generation,
            CancellationToken cancellationToken)
        {
            try
            {
                ModeProfileMode profileMode = default(ModeProfileMode);
                bool hasProfile = false;
                WallpaperSettings wallpaper = null;
                IReadOnlyList<WallpaperLibraryAsset> assets = null;
                List<WallpaperPresetAsset> presetAssets = null;

                // Wallpaper I/O and validation must not freeze state switching.
                await Task.Run(() =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Runs on a pool thread. ExtendMode has no profile, which leaves wallpaper
                    // null and hasProfile false.
                    hasProfile = TryGetModeProfileMode(mode, out profileMode);
                    if (hasProfile)
                    {
                        wallpaper = _modeProfileRepository.LoadWallpaper(profileMode);
                    }
                    assets = _wallpaperLibrary.List();
                    presetAssets = GetWallpaperPresetAssets();
                }, cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();
                var customItems = assets.Select(asset => new CustomWallpaperItem(asset.FullPath)).ToList();
                // Rows get one-based indexes. A file name that is blank after removing the
                // extension is labelled "Preset N" using that index.
                var presetItems = presetAssets.Select((asset, index) =>
                {
                    string presetLabel = Path.GetFileNameWithoutExtension(asset.FilePath);
                    if (string.IsNullOrWhiteSpace(presetLabel))
                    {
                        presetLabel = "Preset " + (index + 1);
                    }

                    return new WallpaperPresetItem(index + 1, presetLabel, asset);
                }).ToList();

                // Publish available rows before thumbnail creation. User choices may
                // change before completion, so only the original async result may finish
                // this VirtualScreenSettings load.
                await RunOnUiThreadAsync(() =>
                {
                    if (!IsCurrentWallpaperLoad(mode, generation))
                    {
                        return;
                    }

                    WallpaperPresetItems.Clear();
                    foreach (WallpaperPresetItem item in presetItems)
                    {
                        WallpaperPresetItems.Add(item);
                    }
                    // The first preset is preselected so a later switch to Preset has a row.
                    // LoadWallpaperProfile may then replace it with the saved one.
                    SelectedPresetWallpaperItem = presetItems.FirstOrDefault();

                    CustomWallpaperItems.Clear();
                    foreach (CustomWallpaperItem item in customItems)
                    {
                        CustomWallpaperItems.Add(item);
                    }
                    // The custom selection starts empty and is set only when the saved profile
                    // names a file still in the library.
                    SelectedCustomWallpaperItem = null;

                    // _isLoadingModeProfile is still true here, so restoring the saved selection
                    // raises notifications without saving it back.
                    if (hasProfile)
                    {
                        LoadWallpaperProfile(wallpaper);
                    }
                    else
                    {
                        NormalizeWallpaperSourceAfterInitialization();
                    }
                    // The snapshot is now applied, so row choices made while thumbnails are
                    // still being created are saved again.
                    _isLoadingModeProfile = false;
                });

                // Thumbnails are awaited one after another. Each result is applied only if the
                // scan is still current, the file still exists and the row has not been removed in
                // the meantime.
                foreach (WallpaperPresetItem item in presetItems)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    WallpaperThumbnailResult thumbnail = await _wallpaperThumbnailProvider.TryLoadOrCreateAsync(
                        item.FilePath,
                        cancellationToken);
                    await RunOnUiThreadAsync(() =>
                    {
                        if (!IsCurrentWallpaperLoad(mode, generation) ||
                            !File.Exists(item.FilePath) || !WallpaperPresetItems.Contains(item))
                        {
                            return;
                        }

                        // A preset with no thumbnail, or whose source image is outside 2:1 within
                        // 0.05, is removed and deselected. A good preset gets its image and
                        // becomes the selection if none is set.
                        if (thumbnail == null || thumbnail.SourcePixelHeight <= 0 ||
                            Math.Abs((double)thumbnail.SourcePixelWidth / thumbnail.SourcePixelHeight - WallpaperAspectRatio) >
                                WallpaperAspectRatioTolerance)
                        {
                            WallpaperPresetItems.Remove(item);
                            if (ReferenceEquals(SelectedPresetWallpaperItem, item))
                            {
                                SelectedPresetWallpaperItem = null;
                            }
                        }
                        else
                        {
                            item.SetThumbnail(thumbnail.Image);
                            if (SelectedPresetWallpaperItem == null)
                            {
                                SelectedPresetWallpaperItem = item;
                            }
                        }
                        OnPropertyChanged(nameof(IsPresetWallpaperAvailable));
                        NotifyWallpaperPreviewAvailabilityChanged();
                    });
                }

                foreach (CustomWallpaperItem item in customItems)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    WallpaperThumbnailResult thumbnail = await _wallpaperThumbnailProvider.TryLoadOrCreateAsync(
                        item.FilePath,
                        cancellationToken);
                    await RunOnUiThreadAsync(() =>
                    {
                        if (!IsCurrentWallpaperLoad(mode, generation) ||
                            !File.Exists(item.FilePath) || !CustomWallpaperItems.Contains(item))
                        {
                            return;
                        }

                        // Custom rows are removed only when no thumbnail can be made; unlike
                        // presets, their shape is not checked here.
                        if (thumbnail == null)
                        {
                            CustomWallpaperItems.Remove(item);
                            if (ReferenceEquals(SelectedCustomWallpaperItem, item))
                            {
                                SelectedCustomWallpaperItem = null;
                            }
                        }
                        else
                        {
                            item.SetThumbnail(thumbnail.Image);
                        }
                        // The selected image property reads the row's thumbnail, so it is raised
                        // again once that thumbnail arrives.
                        if (ReferenceEquals(SelectedCustomWallpaperItem, item))
                        {
                            OnPropertyChanged(nameof(SelectedCustomWallpaperImageSource));
                        }
                        NotifyWallpaperPreviewAvailabilityChanged();
                    });
                }
            }
            catch (OperationCanceledException)
            {
                // Mode changes are expected to supersede an in-progress descriptor load.
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::LoadWallpaperInBackgroundAsync] Failed to load wallpaper library: " + ex);
            }
            finally
            {
                // Runs on every exit path but clears the flags only while this scan is still
                // current, so a newer scan's flags are left alone.
                await RunOnUiThreadAsync(() =>
                {
                    if (!IsCurrentWallpaperLoad(mode, generation))
                    {
                        return;
                    }
                    IsWallpaperLoading = false;
                    _isLoadingModeProfile = false;
                });
            }
        }

        /// <summary>
        /// A scan is current only while the Wallpaper tab is open, the selected mode is the one
        /// captured at start, and no begin or cancel has changed the generation since.
        /// </summary>
        private bool IsCurrentWallpaperLoad(VirtualScreenMode mode, long generation)
        {
            return IsWallpaperTabSelected &&
                _selectedMode == mode &&
                Interlocked.Read(ref _wallpaperLoadGeneration) == generation;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when Preset is active with a loaded
        /// preset thumbnail, or Custom is active with a loaded custom thumbnail. It is always false
        /// for Off.
        /// </summary>
        private bool IsSelectedWallpaperThumbnailReady()
        {
            return SelectedWallpaperSource == WallpaperSourcePreset &&
                SelectedPresetWallpaperItem?.IsThumbnailReady == true ||
                SelectedWallpaperSource == WallpaperSourceCustom &&
                SelectedCustomWallpaperItem?.IsThumbnailReady == true;
        }

        /// <summary>
        /// Runs the action inline when there is no dispatcher or the caller is already on its
        /// thread. Otherwise it queues the action and returns a task that completes after it has
        /// run, so awaiting callers keep their UI steps in order.
        /// </summary>
        private static Task RunOnUiThreadAsync(Action action)
        {
            var dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return Task.CompletedTask;
            }

            return dispatcher.InvokeAsync(action).Task;
        }

        private void LoadSelectedModeProfileSection(ModeProfileSection section)
        {
            if (!TryGetModeProfileMode(_selectedMode, out ModeProfileMode modeProfileMode))
            {
                return;
            }

            LoadModeProfileSection(modeProfileMode, section);
        }

        /// <summary>
        /// Whatever section is passed, only advanced settings are loaded; the argument is used for
        /// logging. The flag stops the three setters from saving or pushing the loaded values, and
        /// a failed load leaves the previous values in place.
        /// </summary>
        private void LoadModeProfileSection(ModeProfileMode mode, ModeProfileSection section)
        {
            try
            {
                _isLoadingModeProfile = true;

                // Config covers advanced settings only. Wallpaper selection remains a separate
                // settings area and is not restored over while the Config view is open.
                AdvancedSettings advanced = _modeProfileRepository.LoadAdvanced(mode);
                MouseFollowEnabled = advanced.MouseFollowEnabled;
                MouseMoveEffectEnabled = advanced.MouseMovementEffectEnabled;
                LowPowerModeEnabled = advanced.LowPowerEnabled;
                Log.Information("[DisplayWidgetCenter::LoadModeProfileSection] Loaded " + section + " settings for: " + mode);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::LoadModeProfileSection] Failed to load " + section + " settings for " + mode + ": " + ex);
            }
            finally
            {
                _isLoadingModeProfile = false;
            }
        }

        /// <summary>
        /// Matches the saved selection by file name, case-insensitively, against the rows just
        /// published. A match enables wallpaper and selects that row and source. A missing file, a
        /// saved Off or any other source ends with wallpaper switched off.
        /// </summary>
        private void LoadWallpaperProfile(WallpaperSettings wallpaper)
        {
            if (wallpaper.Source == ModeProfileWallpaperSource.Preset)
            {
                WallpaperPresetItem presetItem = WallpaperPresetItems.FirstOrDefault(
                    item => string.Equals(
                        Path.GetFileName(item.FilePath),
                        wallpaper.Selection,
                        StringComparison.OrdinalIgnoreCase));
                if (presetItem != null)
                {
                    SelectedPresetWallpaperItem = presetItem;
                    // Set before enabling, so IsWallpaperEnabled restores this source rather than
                    // an older one.
                    _lastActiveWallpaperSource = WallpaperSourcePreset;
                    IsWallpaperEnabled = true;
                    SelectedWallpaperSource = WallpaperSourcePreset;
                    return;
                }
            }
            else if (wallpaper.Source == ModeProfileWallpaperSource.Custom)
            {
                CustomWallpaperItem customItem = CustomWallpaperItems.FirstOrDefault(
                    item => string.Equals(
                        Path.GetFileName(item.FilePath),
                        wallpaper.Selection,
                        StringComparison.OrdinalIgnoreCase));
                if (customItem != null)
                {
                    SelectedCustomWallpaperItem = customItem;
                    _lastActiveWallpaperSource = WallpaperSourceCustom;
                    IsWallpaperEnabled = true;
                    SelectedWallpaperSource = WallpaperSourceCustom;
                    return;
                }
            }

            IsWallpaperEnabled = false;
            SelectedWallpaperSource = WallpaperSourceOff;
        }

        /// <summary>
        /// Does nothing during construction, profile loading, wallpaper scans or ExtendMode. The
        /// wallpaper section stores the current source and file name; the advanced section stores
        /// all three toggles together. Save errors are logged, not rethrown.
        /// </summary>
        private void PersistSelectedModeProfile(ModeProfileSection section)
        {
            if (_isInitializing || _isLoadingModeProfile || !TryGetModeProfileMode(_selectedMode, out ModeProfileMode modeProfileMode))
            {
                return;
            }

            try
            {
                if (section == ModeProfileSection.Wallpaper)
                {
                    WallpaperSettings wallpaper = CreateCurrentWallpaperSettings();
                    _modeProfileRepository.SaveWallpaper(modeProfileMode, wallpaper.Source, wallpaper.Selection);
                }
                else
                {
                    _modeProfileRepository.SaveAdvanced(
                        modeProfileMode,
                        MouseFollowEnabled,
                        MouseMoveEffectEnabled,
                        LowPowerModeEnabled);
                }
                Log.Information("[DisplayWidgetCenter::PersistSelectedModeProfile] Saved " + section + " settings for: " + modeProfileMode);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::PersistSelectedModeProfile] Failed to save " + section + " settings for " + modeProfileMode + ": " + ex);
            }
        }

        /// <summary>
        /// Stores file names only, not full paths. A Preset or Custom source with no selected row
        /// or a blank name is saved as Off with a null selection.
        /// </summary>
        private WallpaperSettings CreateCurrentWallpaperSettings()
        {
            ModeProfileWallpaperSource source = GetCurrentWallpaperSource();
            string selection = null;
            if (source == ModeProfileWallpaperSource.Preset && SelectedPresetWallpaperItem != null)
            {
                selection = Path.GetFileName(SelectedPresetWallpaperItem.FilePath);
            }
            else if (source == ModeProfileWallpaperSource.Custom && SelectedCustomWallpaperItem != null)
            {
                selection = Path.GetFileName(SelectedCustomWallpaperItem.FilePath);
            }

            if (string.IsNullOrWhiteSpace(selection) &&
                source != ModeProfileWallpaperSource.Off)
            {
                source = ModeProfileWallpaperSource.Off;
            }

            return new WallpaperSettings(
                source,
                source == ModeProfileWallpaperSource.Off ? null : selection);
        }

        /// <summary>
        /// A disabled wallpaper switch overrides any selected source.
        /// </summary>
        private ModeProfileWallpaperSource GetCurrentWallpaperSource()
        {
            if (!IsWallpaperEnabled || SelectedWallpaperSource == WallpaperSourceOff)
            {
                return ModeProfileWallpaperSource.Off;
            }

            if (SelectedWallpaperSource == WallpaperSourcePreset)
            {
                return ModeProfileWallpaperSource.Preset;
            }

            if (SelectedWallpaperSource == WallpaperSourceCustom)
            {
                return ModeProfileWallpaperSource.Custom;
            }

            return ModeProfileWallpaperSource.Off;
        }

        /// <summary>
        /// Chooses which half of a mode profile PersistSelectedModeProfile writes;
        /// LoadModeProfileSection uses it only for logging.
        /// </summary>
        private enum ModeProfileSection
        {
            Wallpaper,
            Advanced
        }

        /// <summary>
        /// TryGetModeProfileMode treats Default like ExtendMode, so neither has a profile.
        /// </summary>
        private enum VirtualScreenMode
        {
            Default,
            ExtendMode,
            WorkMode,
            GameMode,
            Custom1Mode,
            Custom2Mode
        }

        /// <summary>
        /// Maps the four editable modes to profile keys and returns false for Extend and Default.
        /// In that case the out value is Work only because it must be assigned, and callers ignore
        /// it.
        /// </summary>
        private static bool TryGetModeProfileMode(VirtualScreenMode mode, out ModeProfileMode modeProfileMode)
        {
            switch (mode)
            {
                case VirtualScreenMode.WorkMode:
                    modeProfileMode = ModeProfileMode.Work;
                    return true;
                case VirtualScreenMode.GameMode:
                    modeProfileMode = ModeProfileMode.Game;
                    return true;
                case VirtualScreenMode.Custom1Mode:
                    modeProfileMode = ModeProfileMode.Custom1;
                    return true;
                case VirtualScreenMode.Custom2Mode:
                    modeProfileMode = ModeProfileMode.Custom2;
                    return true;
                default:
                    // ExtendMode currently has no ModeProfile override.
                    modeProfileMode = ModeProfileMode.Work;
                    return false;
            }
        }

        /// <summary>
        /// Startup load of both custom layouts. A missing file or null JSON leaves the layouts
        /// empty without writing. A version other than 2 empties them and rewrites the file. A read
        /// or parse error empties them without writing. After a successful read, invalid screens or
        /// a detached widget are dropped and the repaired file is written back.
        /// </summary>
        private void InitializeCustomLayoutItems()
        {
            try
            {
                string customLayoutsFilePath = GetCustomLayoutsFilePath();
                if (!File.Exists(customLayoutsFilePath))
                {
                    Log.Warning("[DisplayWidgetCenter::InitializeCustomLayoutItems] Custom layout config does not exist. Falling back to empty layouts: " + customLayoutsFilePath);
                    NotifyCustomLayoutStateChanged();
                    return;
                }

                string json = File.ReadAllText(customLayoutsFilePath);
                CustomLayoutsConfig config = JsonConvert.DeserializeObject<CustomLayoutsConfig>(json);
                if (config == null)
                {
                    Log.Warning("[DisplayWidgetCenter::InitializeCustomLayoutItems] Custom layout config is empty or invalid: " + customLayoutsFilePath);
                    NotifyCustomLayoutStateChanged();
                    return;
                }

                if (config.Version != CustomLayoutConfigVersion)
                {
                    ClearCustomLayoutItems();
                    NotifyCustomLayoutStateChanged();
                    SaveCustomLayouts();
                    Log.Warning("[DisplayWidgetCenter::InitializeCustomLayoutItems] Unsupported custom layout config version " +
                        config.Version + ". Reset to empty layouts: " + customLayoutsFilePath);
                    return;
                }

                bool configWasRepaired = false;
                configWasRepaired |= LoadCustomLayoutScreens(
                    Custom1ModeName,
                    config.Custom1Mode,
                    Custom1Screens);
                configWasRepaired |= LoadCustomLayoutScreens(
                    Custom2ModeName,
                    config.Custom2Mode,
                    Custom2Screens);
                // Widgets load after both screen lists, because a widget is valid only when
                // attached to the screens that passed validation.
                configWasRepaired |= LoadCustomLayoutWidget(
                    Custom1ModeName,
                    config.Custom1Widget,
                    Custom1Screens,
                    Custom1Widgets);
                configWasRepaired |= LoadCustomLayoutWidget(
                    Custom2ModeName,
                    config.Custom2Widget,
                    Custom2Screens,
                    Custom2Widgets);

                // Screen numbers follow the order in the file, starting at 2.
                RefreshCustomScreenNumbers(Custom1Screens);
                RefreshCustomScreenNumbers(Custom2Screens);
                NotifyCustomLayoutStateChanged();
                if (configWasRepaired)
                {
                    // A stale or interrupted save must not keep rejecting valid structures on
                    // every later startup. The loader removes only unreplayable placements.
                    SaveCustomLayouts();
                }

                Log.Information("[DisplayWidgetCenter::InitializeCustomLayoutItems] Loaded custom layout config: " + customLayoutsFilePath);
            }
            catch (Exception ex)
            {
                ClearCustomLayoutItems();
                NotifyCustomLayoutStateChanged();
                Log.Warning("[DisplayWidgetCenter::InitializeCustomLayoutItems] Failed to load custom layout config. " +
                    "Falling back to empty layouts. Error: " + ex);
            }
        }

        /// <summary>
        /// Rebuilds one mode's screens from saved ratio and center entries, skipping null entries.
        /// The result is all or nothing: if the placements together do not form a valid grid around
        /// the anchor, the mode is left empty and true is returned so the caller rewrites the file.
        /// </summary>
        private bool LoadCustomLayoutScreens(string mode,
            List<CustomLayoutScreenConfig> screenConfigs,
            ObservableCollection<CustomLayoutScreenItem> targetScreens)
        {
            targetScreens.Clear();
            if (screenConfigs == null)
            {
                return false;
            }

            foreach (CustomLayoutScreenConfig screenConfig in screenConfigs)
            {
                if (screenConfig == null)
                {
                    continue;
                }

                targetScreens.Add(new CustomLayoutScreenItem(
                    this,
                    mode,
                    screenConfig.Ratio,
                    screenConfig.X,
                    screenConfig.Y));
            }

            if (targetScreens.Count == 0)
                return false;

            // Structural order is user-owned for ordinary monitors. Placement alone is authoritative.
            List<CustomLayoutRect> savedRects = ToCustomLayoutRects(targetScreens);
            if (CustomLayoutGeometry.IsLayoutValid(CustomAnchorRect, savedRects))
            {
                return false;
            }

            // Fail closed for the whole mode. There is no canonical order from which to
            // select which monitors to reject; any replay would be an order heuristic.
            targetScreens.Clear();
            Log.Warning("[DisplayWidgetCenter::LoadCustomLayoutScreens] Saved custom layout is not a valid grid arrangement. Cleared screens for mode: " + mode);
            return true;
        }

        /// <summary>
        /// A saved widget is kept only if its rect is a valid placement against the anchor and the
        /// loaded screens. Returns true when the widget was dropped, so the file is rewritten.
        /// </summary>
        private bool LoadCustomLayoutWidget(
            string mode,
            CustomLayoutWidgetConfig widgetConfig,
            IEnumerable<CustomLayoutScreenItem> screens,
            ObservableCollection<CustomLayoutWidgetItem> targetWidgets)
        {
            targetWidgets.Clear();
            if (widgetConfig == null) return false;

            var widget = new CustomLayoutWidgetItem(mode, widgetConfig.X, widgetConfig.Y);
            if (IsCustomWidgetAttached(widget, screens))
            {
                targetWidgets.Add(widget);
                return false;
            }

            Log.Warning("[DisplayWidgetCenter::LoadCustomLayoutWidget] Saved Performance Widget no longer fits the layout. Dropped for mode: " + mode);
            return true;
        }

        private void ClearCustomLayoutItems()
        {
            Custom1Screens.Clear();
            Custom2Screens.Clear();
            Custom1Widgets.Clear();
            Custom2Widgets.Clear();
        }

        private bool IsCustomWidgetAttached(CustomLayoutWidgetItem widget, IEnumerable<CustomLayoutScreenItem> screens)
        {
            return CustomLayoutGeometry.IsPlacementValid(
                widget.Rect,
                CustomAnchorRect,
                ToCustomLayoutRects(screens));
        }

        /// <summary>
        /// Replaces any pending placeholder for the mode with a new one that holds the first ratio
        /// that fits (null if none does) and whether the widget could go on that side. Nothing
        /// happens for a null option, a non-custom mode, or when neither a screen nor the widget
        /// fits.
        /// </summary>
        private void BeginAddCustomScreen(CustomLayoutAddScreenEdgeOption option)
        {
            if (option == null)
            {
                return;
            }

            var pendingScreens = GetPendingCustomScreensForMode(option.Mode);
            if (pendingScreens == null)
            {
                return;
            }

            var ratio = GetFirstAvailableCustomRatio(option.Mode, option.Host, option.Side);
            bool widgetAvailable = CanAddCustomWidget(option.Mode, option.Host, option.Side);
            if (ratio == null && !widgetAvailable)
            {
                return;
            }

            pendingScreens.Clear();
            pendingScreens.Add(new CustomLayoutPendingScreenItem(
                this,
                option.Mode,
                option.Host,
                option.Side,
                ratio,
                widgetAvailable));
            NotifyCustomLayoutStateChanged(option.Mode);
            Log.Information("[DisplayWidgetCenter::BeginAddCustomScreen] Started pending custom item. " +
                "Mode: " + option.Mode +
                ", side: " + option.Side +
                ", screen available: " + (ratio != null) +
                ", widget available: " + widgetAvailable);
        }

        /// <summary>
        /// Turns the pending placeholder into the mode's single Performance Widget. It fails when
        /// the placeholder is stale, a widget already exists or no side placement is found. On
        /// success the placeholder is cleared and the layout saved.
        /// </summary>
        internal bool CommitPendingCustomWidget(CustomLayoutPendingScreenItem pendingScreen)
        {
            if (pendingScreen == null)
                return false;

            var pendingScreens = GetPendingCustomScreensForMode(pendingScreen.Mode);
            var targetWidgets = GetCustomWidgetsForMode(pendingScreen.Mode);
            if (pendingScreens == null || targetWidgets == null || !pendingScreens.Contains(pendingScreen))
                return false;

            if (targetWidgets.Count > 0 ||
                !TryGetCustomWidgetPlacement(pendingScreen.Mode, pendingScreen.Host, pendingScreen.Side,
                    out CustomLayoutCenter placement))
            {
                Log.Information("[DisplayWidgetCenter::CommitPendingCustomWidget] No valid widget placement. " +
                    "Mode: " + pendingScreen.Mode + ", side: " + pendingScreen.Side);
                return false;
            }

            // A side can own either a monitor or the Performance Widget. Selecting
            // the widget immediately releases that side's monitor reservations.
            targetWidgets.Add(new CustomLayoutWidgetItem(
                pendingScreen.Mode,
                placement.X,
                placement.Y));
            pendingScreens.Clear();
            NotifyCustomLayoutStateChanged(pendingScreen.Mode);
            SaveCustomLayouts();
            Log.Information("[DisplayWidgetCenter::CommitPendingCustomWidget] Added Performance Widget. " +
                "Mode: " + pendingScreen.Mode + ", side: " + pendingScreen.Side +
                ", center: (" + placement.X + ", " + placement.Y + ")");
            return true;
        }

        /// <summary>
        /// Commits the placeholder as a screen of the chosen ratio. If that ratio no longer fits,
        /// the placeholder stays so another ratio can be chosen.
        /// </summary>
        internal bool CommitPendingCustomScreen(CustomLayoutPendingScreenItem pendingScreen, string ratio)
        {
            if (pendingScreen == null)
                return false;

            var pendingScreens = GetPendingCustomScreensForMode(pendingScreen.Mode);
            if (pendingScreens == null || !pendingScreens.Contains(pendingScreen))
                return false;

            bool wasAdded = AddCustomScreen(pendingScreen.Mode, pendingScreen.Host, pendingScreen.Side, ratio);
            if (wasAdded)
            {
                pendingScreens.Clear();
                NotifyCustomLayoutStateChanged(pendingScreen.Mode);
            }
            return wasAdded;
        }

        /// <summary>
        /// Adds a screen on one side of the host, or of the main screen when host is null. The
        /// ratio is normalized first, so an unknown string is placed as 16:9. A successful add
        /// renumbers, notifies and saves; a failed placement changes nothing.
        /// </summary>
        internal bool AddCustomScreen(
            string mode,
            CustomLayoutScreenItem host,
            CustomLayoutSide side,
            string ratio)
        {
            string normalizedMode = NormalizeCustomMode(mode);
            ObservableCollection<CustomLayoutScreenItem> targetScreens = GetCustomScreensForMode(normalizedMode);
            if (targetScreens == null)
            {
                return false;
            }

            string normalizedRatio = NormalizeCustomRatio(ratio);
            if (!TryGetCustomScreenPlacement(normalizedMode, host, side, normalizedRatio,
                out CustomLayoutCenter placement))
            {
                Log.Information("[DisplayWidgetCenter::AddCustomScreen] No valid placement. " +
                    "Mode: " + normalizedMode +
                    ", side: " + side +
                    ", ratio: " + normalizedRatio);
                return false;
            }

            targetScreens.Add(new CustomLayoutScreenItem(
                this,
                normalizedMode,
                normalizedRatio,
                placement.X,
                placement.Y));
            RefreshCustomScreenNumbers(targetScreens);
            NotifyCustomLayoutStateChanged(normalizedMode);
            SaveCustomLayouts();
            Log.Information("[DisplayWidgetCenter::AddCustomScreen] Added custom screen. " +
                "Mode: " + normalizedMode +
                ", side: " + side +
                ", ratio: " + normalizedRatio +
                ", center: (" + placement.X + ", " + placement.Y + ")");
            return true;
        }

        /// <summary>
        /// Deleting a screen can leave others unattached. Screens no longer connected to the anchor
        /// are removed too, then the widget is dropped if it lost its attachment, and the rest are
        /// renumbered and saved in one write.
        /// </summary>
        private void DeleteCustomScreen(CustomLayoutScreenItem screen)
        {
            if (screen == null)
            {
                return;
            }

            ObservableCollection<CustomLayoutScreenItem> targetScreens = GetCustomScreensForMode(screen.Mode);
            if (targetScreens == null)
            {
                return;
            }

            if (!targetScreens.Remove(screen))
            {
                return;
            }

            // The cascade runs once and must come before the widget check, because the widget is
            // validated against the screens that remain.
            int cascadeRemoveCount = RemoveDisconnectedCustomScreens(targetScreens);
            bool widgetWasRemoved = RemoveDetachedCustomWidget(screen.Mode, targetScreens);
            RefreshCustomScreenNumbers(targetScreens);
            NotifyCustomLayoutStateChanged(screen.Mode);
            SaveCustomLayouts();
            Log.Information("[DisplayWidgetCenter::DeleteCustomScreen] Deleted custom screen. " +
                "Mode: " + screen.Mode +
                ", ratio: " + screen.Ratio +
                ", cascade removed: " + cascadeRemoveCount +
                ", widget removed: " + widgetWasRemoved);
        }

        /// <summary>
        /// Removes only the widget; screens are never affected.
        /// </summary>
        private void DeleteCustomWidget(CustomLayoutWidgetItem widget)
        {
            if (widget == null)
                return;

            var widgets = GetCustomWidgetsForMode(widget.Mode);
            if (widgets == null || !widgets.Remove(widget))
                return;

            // Removing the Widget leaves its edge side empty again, so monitors
            // can be attached to that side normally.
            NotifyCustomLayoutStateChanged(widget.Mode);
            SaveCustomLayouts();
            Log.Information("[DisplayWidgetCenter::DeleteCustomWidget] Deleted Performance Widget. Mode: " + widget.Mode);
        }

        /// <summary>
        /// Checks only the first widget, in line with the single-widget rule. Returns true when it
        /// was removed.
        /// </summary>
        private bool RemoveDetachedCustomWidget(
            string mode,
            IEnumerable<CustomLayoutScreenItem> screens)
        {
            ObservableCollection<CustomLayoutWidgetItem> widgets = GetCustomWidgetsForMode(mode);
            if (widgets == null || widgets.Count == 0 || IsCustomWidgetAttached(widgets[0], screens))
                return false;

            widgets.Clear();
            return true;
        }

        /// <summary>
        /// Snaps a dragged screen to the valid center nearest the drop point, treating every other
        /// screen and the widget as occupied. With no valid spot, the screen's drag is cancelled so
        /// it returns to its place, and nothing is saved.
        /// </summary>
        internal bool TryDropCustomScreen(CustomLayoutScreenItem screen,
            double dropCenterX, double dropCenterY)
        {
            if (screen == null)
                return false;

            var targetScreens = GetCustomScreensForMode(screen.Mode);
            if (targetScreens == null || !targetScreens.Contains(screen))
                return false;

            if (!CustomLayoutGeometry.TryFindNearestValidPlacement(
                    CustomAnchorRect,
                    ToCustomLayoutRects(targetScreens, screen),
                    screen.LogicalWidth,
                    screen.LogicalHeight,
                    dropCenterX,
                    dropCenterY,
                    GetCustomWidgetRect(screen.Mode),
                    out CustomLayoutCenter placement))
            {
                screen.CancelDrag();
                Log.Information("[DisplayWidgetCenter::TryDropCustomScreen] No valid placement near the drop point. Reverted. " +
                    "Mode: " + screen.Mode);
                return false;
            }

            screen.MoveTo(placement.X, placement.Y);
            NotifyCustomLayoutStateChanged(screen.Mode);
            SaveCustomLayouts();
            Log.Information("[DisplayWidgetCenter::TryDropCustomScreen] Snapped custom screen. " +
                "Mode: " + screen.Mode + ", center: (" + placement.X + ", " + placement.Y + ")");
            return true;
        }

        /// <summary>
        /// Removes screens no longer connected to MainScreen, iterating from the end
        /// so each removal does not disturb indices of screens yet to be checked.
        /// Returns the number of screens removed this pass.
        /// </summary>
        private int RemoveDisconnectedCustomScreens(ObservableCollection<CustomLayoutScreenItem> targetScreens)
        {
            if (targetScreens.Count == 0)
            {
                return 0;
            }

            // The flags line up with collection indexes because ToCustomLayoutRects converts the
            // items in order, so they can be read by index while removing.
            bool[] connected = CustomLayoutGeometry.GetAnchorConnectedFlags(
                CustomAnchorRect,
                ToCustomLayoutRects(targetScreens));
            int removeCount = 0;
            for (int i = targetScreens.Count - 1; i >= 0; i--)
            {
                if (!connected[i])
                {
                    targetScreens.RemoveAt(i);
                    removeCount++;
                }
            }

            return removeCount;
        }

        /// <summary>
        /// Collects each screen's rect as the occupied set for geometry checks, skipping nulls and
        /// the one excluded item, which is compared by reference.
        /// </summary>
        private static List<CustomLayoutRect> ToCustomLayoutRects(IEnumerable<CustomLayoutScreenItem> screens,
            CustomLayoutScreenItem excluded = null)
        {
            var rects = new List<CustomLayoutRect>();
            foreach (CustomLayoutScreenItem screen in screens)
            {
                if (screen != null && !ReferenceEquals(screen, excluded))
                    rects.Add(screen.Rect);
            }
            return rects;
        }

        /// <summary>
        /// Numbers are positional and start at 2, so three screens become 2, 3 and 4, and they
        /// shift after any deletion.
        /// </summary>
        private void RefreshCustomScreenNumbers(ObservableCollection<CustomLayoutScreenItem> targetScreens)
        {
            for (int i = 0; i < targetScreens.Count; i++)
            {
                targetScreens[i].DisplayNumber = i + 2;
            }
        }

        /// <summary>
        /// A null mode refreshes both custom layouts; otherwise only the named one. Edge options,
        /// committed screens and pending placeholders each re-evaluate their own state.
        /// </summary>
        internal void NotifyCustomLayoutStateChanged(string mode = null)
        {
            NotifyCustomLayoutAvailabilityChanged(mode);

            if (mode == null || mode == Custom1ModeName)
            {
                NotifyCustomLayoutScreenItemsChanged(Custom1Screens);
                NotifyCustomLayoutPendingScreenItemsChanged(Custom1PendingScreens);
            }

            if (mode == null || mode == Custom2ModeName)
            {
                NotifyCustomLayoutScreenItemsChanged(Custom2Screens);
                NotifyCustomLayoutPendingScreenItemsChanged(Custom2PendingScreens);
            }
        }

        private static void NotifyCustomLayoutScreenItemsChanged(IEnumerable<CustomLayoutScreenItem> targetScreens)
        {
            if (targetScreens == null)
            {
                return;
            }

            foreach (CustomLayoutScreenItem screen in targetScreens)
            {
                if (screen != null)
                {
                    screen.NotifyLayoutStateChanged();
                }
            }
        }

        private static void NotifyCustomLayoutPendingScreenItemsChanged(IEnumerable<CustomLayoutPendingScreenItem> targetScreens)
        {
            if (targetScreens == null)
            {
                return;
            }

            foreach (CustomLayoutPendingScreenItem screen in targetScreens)
            {
                if (screen != null)
                {
                    screen.NotifyLayoutStateChanged();
                }
            }
        }

        private void NotifyCustomLayoutAvailabilityChanged(string mode = null)
        {
            if (mode == null || mode == Custom1ModeName)
            {
                Custom1AddUpOption.NotifyLayoutStateChanged();
                Custom1AddDownOption.NotifyLayoutStateChanged();
                Custom1AddLeftOption.NotifyLayoutStateChanged();
                Custom1AddRightOption.NotifyLayoutStateChanged();
            }

            if (mode == null || mode == Custom2ModeName)
            {
                Custom2AddUpOption.NotifyLayoutStateChanged();
                Custom2AddDownOption.NotifyLayoutStateChanged();
                Custom2AddLeftOption.NotifyLayoutStateChanged();
                Custom2AddRightOption.NotifyLayoutStateChanged();
            }
        }

        /// <summary>
        /// Writes both layouts with the current version as indented JSON, replacing the file.
        /// Failures are logged and the in-memory layout is kept.
        /// </summary>
        private void SaveCustomLayouts()
        {
            try
            {
                string customLayoutsFilePath = GetCustomLayoutsFilePath();
                EnsureDirectoryForFile(customLayoutsFilePath);

                CustomLayoutsConfig config = new CustomLayoutsConfig
                {
                    Version = CustomLayoutConfigVersion,
                    Custom1Mode = ToCustomLayoutScreenConfigs(Custom1Screens),
                    Custom2Mode = ToCustomLayoutScreenConfigs(Custom2Screens),
                    Custom1Widget = ToCustomLayoutWidgetConfig(Custom1Widgets),
                    Custom2Widget = ToCustomLayoutWidgetConfig(Custom2Widgets)
                };

                File.WriteAllText(customLayoutsFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
                Log.Information("[DisplayWidgetCenter::SaveCustomLayouts] Saved custom layout config: " + customLayoutsFilePath);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SaveCustomLayouts] Failed to save custom layout config: " + ex);
            }
        }

        /// <summary>
        /// Saves each screen's ratio and logical center, which is what LoadCustomLayoutScreens
        /// reads back.
        /// </summary>
        private static List<CustomLayoutScreenConfig> ToCustomLayoutScreenConfigs(IEnumerable<CustomLayoutScreenItem> screens)
        {
            List<CustomLayoutScreenConfig> screenConfigs = new List<CustomLayoutScreenConfig>();
            foreach (CustomLayoutScreenItem screen in screens)
            {
                screenConfigs.Add(new CustomLayoutScreenConfig
                {
                    Ratio = screen.Ratio,
                    X = screen.LogicalCenterX,
                    Y = screen.LogicalCenterY
                });
            }

            return screenConfigs;
        }

        /// <summary>
        /// Null when there is no widget, so on load the loader finds nothing to place.
        /// </summary>
        private static CustomLayoutWidgetConfig ToCustomLayoutWidgetConfig(IList<CustomLayoutWidgetItem> widgets)
        {
            return widgets.Count == 0 ? null : new CustomLayoutWidgetConfig
            {
                X = widgets[0].LogicalCenterX,
                Y = widgets[0].LogicalCenterY
            };
        }

        /// <summary>
        /// When the provider returns a blank path, a fixed two-level folder under the common
        /// application data folder is used instead. Either way, the file sits in a
        /// VirtualScreenSettings subfolder.
        /// </summary>
        private static string GetCustomLayoutsFilePath()
        {
            string programDataFolderPath = CommonPathProvider.DWCInProgramDataFolderPath;
            if (string.IsNullOrWhiteSpace(programDataFolderPath))
            {
                programDataFolderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "BRIVERIA",
                    "DisplayWidgetCenter");
            }

            return Path.Combine(programDataFolderPath, CustomLayoutFolderName, CustomLayoutFileName);
        }

        /// <summary>
        /// These three lookups return null for anything but the exact custom mode keys. Callers
        /// either normalize the mode first or treat null as "not a custom mode".
        /// </summary>
        private ObservableCollection<CustomLayoutScreenItem> GetCustomScreensForMode(string mode)
        {
            if (mode == Custom1ModeName)
            {
                return Custom1Screens;
            }

            if (mode == Custom2ModeName)
            {
                return Custom2Screens;
            }

            return null;
        }

        private ObservableCollection<CustomLayoutPendingScreenItem> GetPendingCustomScreensForMode(string mode)
        {
            if (mode == Custom1ModeName)
            {
                return Custom1PendingScreens;
            }

            if (mode == Custom2ModeName)
            {
                return Custom2PendingScreens;
            }

            return null;
        }

        private ObservableCollection<CustomLayoutWidgetItem> GetCustomWidgetsForMode(string mode)
        {
            if (mode == Custom1ModeName)
            {
                return Custom1Widgets;
            }

            if (mode == Custom2ModeName)
            {
                return Custom2Widgets;
            }

            return null;
        }

        /// <summary>
        /// The current widget's rect, or null, so placement checks can count it as occupied.
        /// </summary>
        private CustomLayoutRect? GetCustomWidgetRect(string mode)
        {
            ObservableCollection<CustomLayoutWidgetItem> widgets = GetCustomWidgetsForMode(mode);
            return widgets == null || widgets.Count == 0 ? null : (CustomLayoutRect?)widgets[0].Rect;
        }

        /// <summary>
        /// True only for a custom mode that has no widget yet and a free spot on the given side.
        /// </summary>
        internal bool CanAddCustomWidget(string mode, CustomLayoutScreenItem host, CustomLayoutSide side)
        {
            var widgets = GetCustomWidgetsForMode(NormalizeCustomMode(mode));
            return widgets != null && widgets.Count == 0 &&
                TryGetCustomWidgetPlacement(mode, host, side, out _);
        }

        /// <summary>
        /// The widget uses a fixed logical size of 16 by 7.5 and is checked only against the
        /// screens, since at most one widget exists. A host that is not in this mode's list fails.
        /// If no spot is found, the out value keeps the layout center set here.
        /// </summary>
        internal bool TryGetCustomWidgetPlacement(string mode,
            CustomLayoutScreenItem host, CustomLayoutSide side, out CustomLayoutCenter placement)
        {
            placement = new CustomLayoutCenter(CustomLayoutGeometry.LayoutCenterX, CustomLayoutGeometry.LayoutCenterY);
            ObservableCollection<CustomLayoutScreenItem> screens = GetCustomScreensForMode(NormalizeCustomMode(mode));
            if (screens == null || (host != null && !screens.Contains(host)))
            {
                return false;
            }

            CustomLayoutRect anchor = CustomAnchorRect;
            return CustomLayoutGeometry.TryFindSidePlacement(
                host == null ? anchor : host.Rect,
                side,
                16d,
                7.5d,
                anchor,
                ToCustomLayoutRects(screens),
                out placement);
        }

        internal bool CanAddCustomScreen(string mode, CustomLayoutScreenItem host, CustomLayoutSide side)
        {
            return GetFirstAvailableCustomRatio(mode, host, side) != null;
        }

        /// <summary>
        /// Stops at the first ratio that fits, so only one placement search runs when 16:9 fits.
        /// </summary>
        private string GetFirstAvailableCustomRatio(string mode, CustomLayoutScreenItem host, CustomLayoutSide side)
        {
            foreach (string ratio in GetAvailableCustomRatios(mode, host, side))
            {
                return ratio;
            }

            return null;
        }

        /// <summary>
        /// Lazily yields, in the fixed probe order, each candidate ratio that has a side placement.
        /// </summary>
        internal IEnumerable<string> GetAvailableCustomRatios(string mode,
            CustomLayoutScreenItem host, CustomLayoutSide side)
        {
            foreach (string ratio in CustomRatioCandidates)
            {
                if (TryGetCustomScreenPlacement(mode, host, side, ratio, out _))
                {
                    yield return ratio;
                }
            }
        }

        /// <summary>
        /// Fails when the mode is not custom, already has MaxVirtualScreens screens, or the host is
        /// not one of its screens. Otherwise it places a slot of the ratio's logical size beside
        /// the host or the anchor, treating existing screens and the widget as occupied; 32:9 asks
        /// for a 32 by 9 slot.
        /// </summary>
        internal bool TryGetCustomScreenPlacement(string mode,
            CustomLayoutScreenItem host, CustomLayoutSide side, string ratio, out CustomLayoutCenter placement)
        {
            placement = new CustomLayoutCenter(
                CustomLayoutGeometry.LayoutCenterX,
                CustomLayoutGeometry.LayoutCenterY);
            ObservableCollection<CustomLayoutScreenItem> targetScreens = GetCustomScreensForMode(NormalizeCustomMode(mode));
            if (targetScreens == null || targetScreens.Count >= CustomLayoutGeometry.MaxVirtualScreens)
            {
                return false;
            }

            if (host != null && !targetScreens.Contains(host))
            {
                return false;
            }

            CustomLayoutRect anchor = CustomAnchorRect;
            string normalizedRatio = NormalizeCustomRatio(ratio);
            List<CustomLayoutRect> occupiedRects = ToCustomLayoutRects(targetScreens);
            CustomLayoutRect? widgetRect = GetCustomWidgetRect(
                NormalizeCustomMode(mode));
            if (widgetRect.HasValue)
                occupiedRects.Add(widgetRect.Value);

            return CustomLayoutGeometry.TryFindSidePlacement(
                host == null ? anchor : host.Rect,
                side,
                GetRatioLogicalWidth(normalizedRatio),
                GetRatioLogicalHeight(normalizedRatio),
                anchor,
                occupiedRects,
                out placement);
        }

        // Ratio naming is deliberately calculated in the business layer.
        internal static double GetRatioLogicalWidth(string ratio)
        {
            // Logical size equals the ratio units, so 4:3 gives 12 by 9 and 9:16 gives 9 by 16.
            GetSyntheticSizeForRatio(ratio, out int ratioW, out _, out _, out _);
            return ratioW;
        }

        internal static double GetRatioLogicalHeight(string ratio)
        {
            GetSyntheticSizeForRatio(ratio, out _, out int ratioH, out _, out _);
            return ratioH;
        }

        internal static string NormalizeCustomRatio(string ratio)
        {
            return NormalizeKnownRatio(ratio);
        }

        /// <summary>
        /// Case-insensitive. Returns the constant string, so later == comparisons succeed, and null
        /// for anything else.
        /// </summary>
        private static string NormalizeCustomMode(string mode)
        {
            if (string.Equals(mode, Custom1ModeName, StringComparison.OrdinalIgnoreCase))
            {
                return Custom1ModeName;
            }

            if (string.Equals(mode, Custom2ModeName, StringComparison.OrdinalIgnoreCase))
            {
                return Custom2ModeName;
            }

            return null;
        }

        /// <summary>
        /// Trims and matches case-insensitively, with 16:9 as the fallback for null, blank, 21:9
        /// and any unknown value. So " 48:9 " becomes "48:9" while "21:9" becomes "16:9".
        /// </summary>
        private static string NormalizeKnownRatio(string ratio)
        {
            ratio = ratio?.Trim();
            if (string.Equals(ratio, Ratio4v3Value, StringComparison.OrdinalIgnoreCase))
            {
                return Ratio4v3Value;
            }

            if (string.Equals(ratio, Ratio9v16Value, StringComparison.OrdinalIgnoreCase))
            {
                return Ratio9v16Value;
            }

            if (string.Equals(ratio, Ratio32v9Value, StringComparison.OrdinalIgnoreCase))
            {
                return Ratio32v9Value;
            }

            if (string.Equals(ratio, Ratio48v9Value, StringComparison.OrdinalIgnoreCase))
            {
                return Ratio48v9Value;
            }

            return Ratio16v9Value;
        }

        /// <summary>
        /// Opens the Windows display settings control panel applet.
        /// </summary>
        private void OpenSystemSettings_Click()
        {
            Process.Start("control.exe", "desk.cpl");
        }



        /// <summary>
        /// async void wrapper for the command; ApplyAsync logs failures from its main work itself.
        /// </summary>
        private async void Apply_Click(string parameter)
        {
            await ApplyAsync(parameter);
        }

        /// <summary>
        /// If the selected mode is not applied yet, activation carries the full profile and layout,
        /// and the method ends. Otherwise the mode's layout JSON is rebuilt and sent to the
        /// coordinator with any custom widget placement; the coordinator reports failure if the
        /// mode stopped being applied in the meantime. ExtendMode and Default do nothing.
        /// </summary>
        internal async Task ApplyAsync(string parameter)
        {
            VirtualScreenMode modeToApply = GetCurrentModeForApply();

            Log.Information("[DisplayWidgetCenter::Apply_Click] Requested mode: " + parameter +
                ", current mode: " + modeToApply);

            try
            {
                // Apply is the activation commit. It may switch from either Extend or any
                // other Mode into the edited Mode and then submit the Layout snapshot
                // immediately. If the chosen profile is already active, preference-only
                // saving intentionally avoids activation and IPC.
                if (await TryActivateDifferentModeAsync(modeToApply))
                {
                    return;
                }

                string layoutJson;
                switch (modeToApply)
                {
                    case VirtualScreenMode.WorkMode:
                    case VirtualScreenMode.GameMode:
                        layoutJson = BuildPresetLayoutJson(modeToApply);
                        break;

                    case VirtualScreenMode.Custom1Mode:
                    case VirtualScreenMode.Custom2Mode:
                        layoutJson = BuildCustomLayoutJson(modeToApply);
                        break;

                    default:
                        Log.Information("[DisplayWidgetCenter::Apply_Click] Mode not implemented for SetLayout: " + modeToApply);
                        return;
                }

                // Reached only for Work, Game and the custom modes, so this check always succeeds;
                // it supplies the profile key.
                if (!TryGetModeProfileMode(modeToApply, out ModeProfileMode modeProfileMode))
                {
                    return;
                }

                ModeActivationResult layoutResult = await _runtimeCoordinator.ApplyLayoutForAppliedModeAsync(
                    modeProfileMode,
                    layoutJson,
                    GetPerformanceWidgetPlacement(modeToApply));
                if (layoutResult.Succeeded)
                {
                    Log.Information("[DisplayWidgetCenter::Apply_Click] SetLayout applied for mode: " + modeToApply + ", payload: " + layoutJson);
                }
                else
                {
                    Log.Warning("[DisplayWidgetCenter::Apply_Click] SetLayout ignored because the mode is no longer Applied: " + modeToApply);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Apply_Click] Failed to send SetLayout for mode " + modeToApply + ": " + ex);
            }

            
        }

        /// <summary>
        /// Builds the same layout JSON as Apply but sends it as a temporary preview. The callback
        /// given to the coordinator makes sure the runtime is running and sends the layout preview;
        /// a failed widget preview is logged without failing the preview.
        /// </summary>
        private async void Preview_Click(string parameter)
        {
            VirtualScreenMode modeToPreview = GetCurrentModeForApply();

            Log.Information("[DisplayWidgetCenter::Preview_Click] Requested mode: " + parameter +
                ", current mode: " + modeToPreview);

            try
            {
                string previewJson;
                switch (modeToPreview)
                {
                    case VirtualScreenMode.WorkMode:
                    case VirtualScreenMode.GameMode:
                        previewJson = BuildPresetLayoutJson(modeToPreview);
                        break;

                    case VirtualScreenMode.Custom1Mode:
                    case VirtualScreenMode.Custom2Mode:
                        previewJson = BuildCustomLayoutJson(modeToPreview);
                        break;

                    default:
                        Log.Information("[DisplayWidgetCenter::Preview_Click] Mode not implemented for SetPreview: " + modeToPreview);
                        return;
                }

                if (_screenPreviewRuntimeCommands == null)
                {
                    Log.Error("[DisplayWidgetCenter::Preview_Click] Screen Preview runtime command is unavailable for mode: " + modeToPreview);
                    return;
                }

                if (await _temporaryPreviewCoordinator.TryStartScreenPreviewAsync(async () =>
                {
                    bool isVirtualScreenRunning = await TrackVirtualScreenOperation(_runtimeCommands.EnsureVirtualScreenRunningAsync());
                    Log.Information("[DisplayWidgetCenter::Preview_Click] Mode: " + modeToPreview +
                        ", VirtualScreen running: " + isVirtualScreenRunning);
                    if (!isVirtualScreenRunning)
                    {
                        Log.Warning("[DisplayWidgetCenter::Preview_Click] VirtualScreen is not running. SetPreview was not sent for mode: " + modeToPreview);
                        return false;
                    }

                    // The layout preview must succeed; only the widget preview below is allowed to
                    // fail.
                    await _screenPreviewRuntimeCommands.SetPreviewAsync(previewJson);
                    try
                    {
                        await _screenPreviewRuntimeCommands.SetWidgetPreviewAsync(
                            GetPerformanceWidgetPlacement(modeToPreview));
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("[DisplayWidgetCenter::Preview_Click] SetWidgetPreview failed for mode " +
                            modeToPreview + ": " + ex);
                    }
                    return true;
                }))
                {
                    Log.Information("[DisplayWidgetCenter::Preview_Click] Screen Temporary preview started for mode: " +
                        modeToPreview + ", payload: " + previewJson);
                }
                else
                {
                    Log.Warning("[DisplayWidgetCenter::Preview_Click] Screen Temporary preview request was rejected for mode: " +
                        modeToPreview);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Preview_Click] Failed to send SetPreview for mode " + modeToPreview + ": " + ex);
            }
        }

        /// <summary>
        /// Called when a mode toggle becomes true. It updates footer and tab bar visibility,
        /// records the mode, shows the Screen tab and requests a scroll reset, then stops if a
        /// programmatic reset is in progress. For editable modes it may start a cold-start
        /// activation. For Extend it resets the coordinator, reports telemetry and closes the
        /// runtime.
        /// </summary>
        private void SetCurrentModeEnableFlag(bool enabled, VirtualScreenMode mode)
        {
            // ExtendMode hides the Default/Apply footer.
            if (mode == VirtualScreenMode.ExtendMode)
            {
                IsButtonEnabled = false;
            }
            else
            {
                IsButtonEnabled = true;
            }

            IsModeTabBarVisible = (mode != VirtualScreenMode.ExtendMode);
            switch (mode)
            {
                case VirtualScreenMode.Default:
                    _selectedMode = VirtualScreenMode.Default;
                    break;
                case VirtualScreenMode.ExtendMode:
                    _selectedMode = VirtualScreenMode.ExtendMode;
                    break;
                case VirtualScreenMode.WorkMode:
                    _selectedMode = VirtualScreenMode.WorkMode;
                    break;
                case VirtualScreenMode.GameMode:
                    _selectedMode = VirtualScreenMode.GameMode;
                    break;
                case VirtualScreenMode.Custom1Mode:
                    _selectedMode = VirtualScreenMode.Custom1Mode;
                    break;
                case VirtualScreenMode.Custom2Mode:
                    _selectedMode = VirtualScreenMode.Custom2Mode;
                    break;
            }
            bool hasModeProfileMode = TryGetModeProfileMode(mode, out ModeProfileMode modeProfileMode);
            // Returning to the Screen tab deselects the other tabs and cancels any wallpaper scan.
            IsScreenTabSelected = true;
            RequestPreviewScrollReset(mode);

            if (_suppressModeTransition)
            {
                Log.Information("[DisplayWidgetCenter::SetCurrentModeEnableFlag] Mode transition suppressed for: " + mode);
                return;
            }

            if (hasModeProfileMode)
            {
                // Selection starts a Cold-start activation only while VirtualScreen is not
                // running; it does not activate an already running VirtualScreen.
                Log.Information("[DisplayWidgetCenter::SetCurrentModeEnableFlag] Mode selected for editing; profile sections remain lazy: " + modeProfileMode);
                // If a cold start was pending, cancelling it is the only effect. A new cold start
                // begins only when nothing was pending and the runtime is stopped, and it is
                // tracked so R1 removal handling can wait for it.
                if (_runtimeCoordinator.CancelPendingColdStartActivation())
                {
                    Log.Information("[DisplayWidgetCenter::SetCurrentModeEnableFlag] Canceled the pending Cold-start activation; the newly selected Mode remains edit-only: " + modeProfileMode);
                }
                else if (!_runtimeCommands.IsVirtualScreenRunning())
                {
                    _ = TrackVirtualScreenOperation(ActivateSelectedModeAsync(mode, coldStartSelection: true));
                }
                return;
            }
            else if (mode == VirtualScreenMode.ExtendMode)
            {
                _runtimeCoordinator.ResetToExtend("Extend Mode selected");
                SendVirtualScreenCloudEvent("Mode", ToCloudEventModeName(mode), "");
            }

            // Reached for Extend, which closes the runtime, and for Default, which
            // HandleModeTransitionAsync has no case for.
            _ = HandleModeTransitionAsync(mode);
        }

        /// <summary>
        /// Only the editable modes raise the event; the argument is the enum name, such as
        /// "GameMode".
        /// </summary>
        private void RequestPreviewScrollReset(VirtualScreenMode mode)
        {
            if (mode == VirtualScreenMode.WorkMode ||
                mode == VirtualScreenMode.GameMode ||
                mode == VirtualScreenMode.Custom1Mode ||
                mode == VirtualScreenMode.Custom2Mode)
            {
                PreviewScrollResetRequested?.Invoke(mode.ToString());
            }
        }

        internal void OnVirtualScreenClosed()
        {
            ResetToExtendMode("VirtualScreen closed");
        }

        /// <summary>
        /// Handles removal events only. It ends the runtime lifetime and resets the page to Extend.
        /// If the runtime is not running, it waits for any tracked start or activation and checks
        /// again, and returns without CloseUnity if the runtime is still stopped.
        /// </summary>
        private async Task HandleR1HardwareChangedAsync(R1HardwareChangedEvent eventData)
        {
            if (eventData == null || eventData.IsPresent)
            {
                return;
            }

            if (_isHandlingR1Removal)
            {
                Log.Information("[DisplayWidgetCenter::HandleR1HardwareChangedAsync] R1 removal is already being handled.");
                return;
            }

            _isHandlingR1Removal = true;
            try
            {
                EndVirtualScreenRuntimeLifetimeAndResetToExtendMode("R1 hardware removed");

                // CloseUnity is only shutdown IPC. If our last ModeSet/App command is still
                // finishing, Unity might close just before that stale message reopens it.
                if (!_runtimeCommands.IsVirtualScreenRunning())
                {
                    // Snapshot of the chain at this moment; operations tracked after this point
                    // are not awaited.
                    Task pendingTask = _pendingVirtualScreenOperation;
                    if (!pendingTask.IsCompleted)
                    {
                        Log.Information("[DisplayWidgetCenter::HandleR1HardwareChangedAsync] Waiting for pending VirtualScreen operation before shutdown.");
                        try
                        {
                            await pendingTask;
                        }
                        catch (Exception ex)
                        {
                            Log.Warning("[DisplayWidgetCenter::HandleR1HardwareChangedAsync] Pending VirtualScreen operation failed during R1 removal: " + ex);
                        }
                    }

                    if (!_runtimeCommands.IsVirtualScreenRunning())
                    {
                        Log.Information("[DisplayWidgetCenter::HandleR1HardwareChangedAsync] R1 removed while VirtualScreen was not running.");
                        return;
                    }
                }

                await _runtimeCommands.CloseUnityAsync();
                Log.Information("[DisplayWidgetCenter::HandleR1HardwareChangedAsync] Sent CloseUnity after R1 hardware removal.");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::HandleR1HardwareChangedAsync] Failed to close VirtualScreen after R1 hardware removal: " + ex);
            }
            finally
            {
                _isHandlingR1Removal = false;
            }
        }

        /// <summary>
        /// Used when the runtime closes: resets the coordinator and moves the toggles to Extend on
        /// the UI thread.
        /// </summary>
        private void ResetToExtendMode(string reason)
        {
            // Explicit user exit/app shutdown means "stop serving"; the last-applied
            // mode profile stays untouched so the next start can silently resume it.
            _runtimeCoordinator.ResetToExtend(reason);
            ResetSelectedModeToExtendOnDispatcher(reason);
        }


        /// <summary>
        /// Used on hardware removal: ends the coordinator's runtime lifetime instead of doing a
        /// plain reset, then moves the toggles to Extend the same way.
        /// </summary>
        private void EndVirtualScreenRuntimeLifetimeAndResetToExtendMode(string reason)
        {
            _runtimeCoordinator.EndVirtualScreenRuntimeLifetime(reason);
            ResetSelectedModeToExtendOnDispatcher(reason);
        }

        /// <summary>
        /// The toggle properties are bound, so the reset is queued on the dispatcher when called
        /// from another thread.
        /// </summary>
        private void ResetSelectedModeToExtendOnDispatcher(string reason)
        {
            if (Application.Current != null && Application.Current.Dispatcher != null &&
                !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ResetSelectedModeToExtend(reason);
                }));
                return;
            }

            ResetSelectedModeToExtend(reason);
        }

        /// <summary>
        /// Sets the toggles with mode transitions suppressed, so ExtendModeEnabled becoming true
        /// updates the selection UI but starts no close or activation. The flag is cleared in
        /// finally, so a failing setter cannot leave transitions suppressed.
        /// </summary>
        private void ResetSelectedModeToExtend(string reason)
        {
            bool previousModeWasExtend = _selectedMode == VirtualScreenMode.ExtendMode;
            try
            {
                _suppressModeTransition = true;

                ExtendModeEnabled = true;
                WorkModeEnabled = false;
                GameModeEnabled = false;
                Custom1ModeEnabled = false;
                Custom2ModeEnabled = false;

                // Set directly as well, because the Extend setter does nothing when the toggle was
                // already true.
                _selectedMode = VirtualScreenMode.ExtendMode;
                IsButtonEnabled = false;
                IsModeTabBarVisible = false;
                if (previousModeWasExtend)
                {
                    Log.Information("[DisplayWidgetCenter::ResetSelectedModeToExtend] Restored ExtendMode state. Reason: " + reason);
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::ResetSelectedModeToExtend] Switched to ExtendMode. Reason: " + reason);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ResetSelectedModeToExtend] Failed to switch to ExtendMode. " +
                    "Reason: " + reason + ", error: " + ex);
            }
            finally
            {
                _suppressModeTransition = false;
            }
        }


        /// <summary>
        /// Extend closes the runtime. Editable modes make sure it is running, with the start
        /// tracked for R1 removal handling. Other values do nothing, and errors are logged.
        /// </summary>
        private async Task HandleModeTransitionAsync(VirtualScreenMode mode)
        {
            try
            {
                switch (mode)
                {
                    case VirtualScreenMode.ExtendMode:
                        await _runtimeCommands.CloseUnityAsync();
                        break;

                    case VirtualScreenMode.WorkMode:
                    case VirtualScreenMode.GameMode:
                    case VirtualScreenMode.Custom1Mode:
                    case VirtualScreenMode.Custom2Mode:
                        bool isStarted = await TrackVirtualScreenOperation(_runtimeCommands.EnsureVirtualScreenRunningAsync());
                        Log.Information("[DisplayWidgetCenter::HandleModeTransitionAsync] Mode: " + mode +
                            ", VirtualScreen running: " + isStarted);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::HandleModeTransitionAsync] Failed to handle mode transition for " + mode + ": " + ex);
            }
        }


        /// <summary>
        /// For cold-start selection, a factory is passed so the coordinator builds the request
        /// itself; explicit activation builds the request here first. Telemetry is sent only on
        /// success, and any exception that reaches this method becomes ModeActivationResult.Failed.
        /// </summary>
        private async Task<ModeActivationResult> ActivateSelectedModeAsync(
            VirtualScreenMode mode,
            bool coldStartSelection)
        {
            try
            {
                ModeActivationResult result;
                if (coldStartSelection)
                {
                    if (!TryGetModeProfileMode(mode, out ModeProfileMode modeProfileMode))
                    {
                        throw new InvalidOperationException("Mode activation requires a non-Extend mode: " + mode);
                    }

                    result = await _runtimeCoordinator.ActivateColdStartOnSelectionAsync(
                        modeProfileMode,
                        () => CreateModeActivationRequest(mode));
                }
                else
                {
                    ModeActivationRequest request = CreateModeActivationRequest(mode);
                    result = await _runtimeCoordinator.ActivateDifferentModeAsync(request);
                }

                if (result.Succeeded)
                {
                    SendVirtualScreenCloudEvent("Mode", ToCloudEventModeName(mode), "");
                }
                return result;
            }
            catch (Exception ex)
            {
                string phase = coldStartSelection ? "cold-start activation" : "cross-mode activation";
                Log.Error("[DisplayWidgetCenter::ActivateSelectedModeAsync] Failed to prepare " + phase + " for mode " + mode + ": " + ex);
                return ModeActivationResult.Failed;
            }
        }

        /// <summary>
        /// Returns true when it started an activation, which tells callers their work is done.
        /// Returns false for Extend or when the mode is already applied, and callers then send
        /// incremental updates. For editable modes, a pending cold start is cancelled either way.
        /// </summary>
        private async Task<bool> TryActivateDifferentModeAsync(VirtualScreenMode mode)
        {
            if (!TryGetModeProfileMode(mode, out ModeProfileMode modeProfileMode))
            {
                return false;
            }

            // Apply's explicit transaction supersedes an unfinished cold-start probe.
            _runtimeCoordinator.CancelPendingColdStartActivation("explicit Apply");

            if (_runtimeCoordinator.IsAppliedMode(modeProfileMode))
            {
                return false;
            }

            await TrackVirtualScreenOperation(ActivateSelectedModeAsync(mode, coldStartSelection: false));
            return true;
        }

        /// <summary>
        /// Chains operations so _pendingVirtualScreenOperation completes only after all tracked
        /// work. If A is still running, tracking B gives WhenAll(A, B); once everything has
        /// finished, the next operation simply replaces the chain.
        /// </summary>
        private void TrackVirtualScreenOperation(Task operation)
        {
            if (operation == null)
            {
                return;
            }

            _pendingVirtualScreenOperation = _pendingVirtualScreenOperation.IsCompleted
                ? operation
                : Task.WhenAll(_pendingVirtualScreenOperation, operation);
        }

        /// <summary>
        /// Returns the original task, so callers await their own result rather than the chain.
        /// </summary>
        private Task<T> TrackVirtualScreenOperation<T>(Task<T> operation)
        {
            TrackVirtualScreenOperation((Task)operation);
            return operation;
        }

        /// <summary>
        /// Loads the activation snapshot from the repository and pairs it with freshly built layout
        /// JSON and the widget placement. Throws for Extend and Default.
        /// </summary>
        private ModeActivationRequest CreateModeActivationRequest(VirtualScreenMode mode)
        {
            if (!TryGetModeProfileMode(mode, out ModeProfileMode modeProfileMode))
            {
                throw new InvalidOperationException("Mode activation requires a non-Extend mode: " + mode);
            }

            ModeProfileSnapshot snapshot = _modeProfileRepository.LoadProfileForActivation(modeProfileMode);
            string layoutJson = mode == VirtualScreenMode.Custom1Mode || mode == VirtualScreenMode.Custom2Mode
                ? BuildCustomLayoutJson(mode)
                : BuildPresetLayoutJson(mode);
            return new ModeActivationRequest(
                modeProfileMode,
                layoutJson,
                snapshot,
                GetPerformanceWidgetPlacement(mode));
        }

        /// <summary>
        /// Only custom modes can have a widget. Work, Game or an empty widget list give null.
        /// </summary>
        private PerformanceWidgetPlacement GetPerformanceWidgetPlacement(VirtualScreenMode mode)
        {
            ObservableCollection<CustomLayoutWidgetItem> widgets;
            if (mode == VirtualScreenMode.Custom1Mode)
            {
                widgets = Custom1Widgets;
            }
            else if (mode == VirtualScreenMode.Custom2Mode)
            {
                widgets = Custom2Widgets;
            }
            else
            {
                return null;
            }

            return widgets.Count == 0 ? null : widgets[0].ToPlacement();
        }

        private string ResolveWallpaperSourcePath(WallpaperSettings wallpaper)
        {
            return ResolveWallpaperSourcePath(wallpaper.Source, wallpaper.Selection);
        }

        /// <summary>
        /// Off resolves to null. A preset is looked up in the loaded rows, then on disk through a
        /// fresh asset scan, and must pass the 2:1 check or a FileNotFoundException is thrown.
        /// Custom names are resolved by the wallpaper library.
        /// </summary>
        private string ResolveWallpaperSourcePath(ModeProfileWallpaperSource source, string selection)
        {
            if (source == ModeProfileWallpaperSource.Off)
                return null;

            if (source == ModeProfileWallpaperSource.Preset)
            {
                WallpaperPresetItem item = WallpaperPresetItems.FirstOrDefault(
                    existing => string.Equals(
                        Path.GetFileName(existing.FilePath),
                        selection,
                        StringComparison.OrdinalIgnoreCase));
                WallpaperPresetAsset asset = item == null
                    ? GetWallpaperPresetAssets().FirstOrDefault(
                        existing => string.Equals(
                            Path.GetFileName(existing.FilePath),
                            selection,
                            StringComparison.OrdinalIgnoreCase))
                    : null;
                string filePath = item?.FilePath ?? asset?.FilePath;
                if (string.IsNullOrWhiteSpace(filePath) ||
                    !IsWallpaperAspectRatioValid(filePath))
                {
                    throw new FileNotFoundException(
                        "The selected preset wallpaper is unavailable.", selection);
                }

                return filePath;
            }

            return _wallpaperLibrary.Resolve(selection);
        }

        private VirtualScreenMode GetCurrentModeForApply()
        {
            // The Apply / Preview buttons use the selected mode state and do not
            // re-derive it here.
            return _selectedMode;
        }

        /// <summary>
        /// Reads the primary screen at call time, so a display change since the page loaded shows
        /// up in the sent layout. Only Work and Game are supported.
        /// </summary>
        private string BuildPresetLayoutJson(VirtualScreenMode mode)
        {
            PrimaryScreenMetadata primaryScreen = GetPrimaryScreenMetadata();

            List<VirtualScreenLayoutEntry> displays;
            switch (mode)
            {
                case VirtualScreenMode.WorkMode:
                    displays = BuildWorkLayout(primaryScreen);
                    break;

                case VirtualScreenMode.GameMode:
                    displays = BuildGameLayout(primaryScreen);
                    break;

                default:
                    throw new InvalidOperationException("Preset layout is not implemented for mode: " + mode);
            }

            return JsonConvert.SerializeObject(displays);
        }

        private string BuildCustomLayoutJson(VirtualScreenMode mode)
        {
            PrimaryScreenMetadata primaryScreen = GetPrimaryScreenMetadata();
            List<VirtualScreenLayoutEntry> layout = BuildCustomLayout(mode, primaryScreen);
            return JsonConvert.SerializeObject(layout);
        }

        /// <summary>
        /// Each custom screen keeps its ratio and logical center, and CustomLayoutPixelProjector
        /// turns the list into pixel rects matched by index. The primary display goes first at the
        /// layout center. Synthetic display IDs continue from the primary's in list order, so a
        /// primary ID of 1 gives 2, 3 and so on.
        /// </summary>
        private List<VirtualScreenLayoutEntry> BuildCustomLayout(
            VirtualScreenMode mode,
            PrimaryScreenMetadata primaryScreen)
        {
            ObservableCollection<CustomLayoutScreenItem> targetScreens;
            if (mode == VirtualScreenMode.Custom1Mode)
            {
                targetScreens = Custom1Screens;
            }
            else if (mode == VirtualScreenMode.Custom2Mode)
            {
                targetScreens = Custom2Screens;
            }
            else
            {
                throw new InvalidOperationException("Custom layout is not implemented for mode: " + mode);
            }

            var geometry = new List<CustomLayoutPlacement>();
            foreach (var screen in targetScreens)
            {
                geometry.Add(new CustomLayoutPlacement(
                    screen.Ratio,
                    screen.LogicalCenterX,
                    screen.LogicalCenterY));
            }
            IReadOnlyList<CustomLayoutPixelRect> projections =
                CustomLayoutPixelProjector.Project(primaryScreen, geometry);

            List<VirtualScreenLayoutEntry> displays = new List<VirtualScreenLayoutEntry>();
            displays.Add(primaryScreen.ToPhysicalDisplay(CustomLayoutGeometry.LayoutCenterX, CustomLayoutGeometry.LayoutCenterY));

            int displayId = primaryScreen.DisplayId + 1;
            for (int i = 0; i < geometry.Count; i++)
            {
                CustomLayoutPlacement syntheticSize = geometry[i];
                CustomLayoutPixelRect projection = projections[i];
                displays.Add(CreateSyntheticDisplay(
                    syntheticSize.LogicalWidth,
                    syntheticSize.LogicalHeight,
                    syntheticSize.CenterX,
                    syntheticSize.CenterY,
                    projection.Left,
                    projection.Top,
                    projection.HRes,
                    projection.VRes,
                    displayId));
                displayId++;
            }

            return displays;
        }

        /// <summary>
        /// In pixels, the left side ends where the primary begins and the right side starts at its
        /// right edge, both at the primary's top. A 1920-wide primary at 0 puts them at -1920 and
        /// 1920.
        /// </summary>
        private List<VirtualScreenLayoutEntry> BuildWorkLayout(PrimaryScreenMetadata primaryScreen)
        {
            int displayId = primaryScreen.DisplayId + 1;
            // The side centers sit half of (primary ratio width + 16) from the anchor: 51 and 83
            // for a 16:9 primary. Integer division drops odd halves, so a 21:9 primary gives (21 +
            // 16) / 2 = 18.
            int rightX = WorkMainAnchorX + (primaryScreen.RatioWidth + 16) / 2;
            int leftX = WorkMainAnchorX - ((primaryScreen.RatioWidth + 16) / 2);

            List<VirtualScreenLayoutEntry> displays = new List<VirtualScreenLayoutEntry>();
            displays.Add(primaryScreen.ToPhysicalDisplay(WorkMainAnchorX, WorkMainAnchorY));

            // WorkMode sides are fixed at 1920x1080.
            displays.Add(CreateSyntheticDisplay(
                16,
                9,
                leftX, WorkMainAnchorY,
                primaryScreen.Left - Synthetic16v9Width,
                primaryScreen.Top,
                Synthetic16v9Width,
                Synthetic16v9Height,
                displayId++));

            displays.Add(CreateSyntheticDisplay(
                16,
                9,
                rightX, WorkMainAnchorY,
                primaryScreen.Left + primaryScreen.HRes,
                primaryScreen.Top,
                Synthetic16v9Width,
                Synthetic16v9Height,
                displayId));

            return displays;
        }

        /// <summary>
        /// Returns the synthetic dimensions selected by the Game Mode ratio controls.
        /// </summary>
        private void GetSelectedSyntheticSize(
            out int ratioW,
            out int ratioH,
            out int hRes,
            out int vRes)
        {
            GetSyntheticSizeForRatio(_selectedGameModeRatio, out ratioW, out ratioH, out hRes, out vRes);
        }

        /// <summary>
        /// Gets the synthetic ratio and native resolution for an app-wide ratio selection.
        /// Persisted settings may retain older values, so unknown values use the
        /// current 16:9 default.
        /// </summary>
        internal static void GetSyntheticSizeForRatio(
            string ratio,
            out int ratioW,
            out int ratioH,
            out int hRes,
            out int vRes)
        {
            // Every value has passed through NormalizeKnownRatio, so the last else handles exactly
            // 32:9.
            string normalizedRatio = NormalizeKnownRatio(ratio);
            if (normalizedRatio == Ratio4v3Value)
            {
                // 4:3 is expressed as 12:9 so it shares the 9-unit height;
                // the native size stays 1600x1200.
                ratioW = 12;
                ratioH = 9;
                hRes = Synthetic4v3Width;
                vRes = Synthetic4v3Height;
            }
            else if (normalizedRatio == Ratio9v16Value)
            {
                ratioW = 9;
                ratioH = 16;
                hRes = Synthetic9v16Width;
                vRes = Synthetic9v16Height;
            }
            else if (normalizedRatio == Ratio48v9Value)
            {
                ratioW = 48;
                ratioH = 9;
                hRes = Synthetic48v9Width;
                vRes = Synthetic48v9Height;
            }
            else if (normalizedRatio == Ratio16v9Value)
            {
                ratioW = 16;
                ratioH = 9;
                hRes = Synthetic16v9Width;
                vRes = Synthetic16v9Height;
            }
            else
            {
                ratioW = 32;
                ratioH = 9;
                hRes = Synthetic32v9Width;
                vRes = Synthetic32v9Height;
            }
        }

        // The UI ratio selection controls the synthetic dimensions used by the VirtualScreen.
        private List<VirtualScreenLayoutEntry> BuildGameLayout(PrimaryScreenMetadata primaryScreen)
        {
            // Apply the synthetic dimensions selected in the UI.
            int syntheticRatioW, syntheticRatioH, syntheticHRes, syntheticVRes;
            GetSelectedSyntheticSize(out syntheticRatioW, out syntheticRatioH,
                out syntheticHRes, out syntheticVRes);

            int displayIdCounter = primaryScreen.DisplayId + 1;

            // The synthetic screen keeps the top row; the primary screen is placed below it.
            int mainScreenCanvasY = GameTopAnchorY;

            int syntheticHeight = syntheticRatioH;
            // The primary's center is pushed down by half the combined heights, rounded up. A
            // 9-high synthetic over a 16:9 primary gives 27 + (9 + 9 + 1) / 2 = 36; over a 16:10
            // primary it gives 27 + 20 / 2 = 37.
            int desiredCanvasY = mainScreenCanvasY + (syntheticHeight + primaryScreen.RatioHeight + 1) / 2;

            int mainScreenLogicalX = GameMainAnchorX;
            int syntheticLogicalX = mainScreenLogicalX;

            // The synthetic display is centered horizontally over the primary and sits directly
            // above it. A 3840x1080 synthetic over a 1920x1080 primary at 0,0 gets Left (1920 -
            // 3840) / 2 = -960 and Top -1080.
            int syntheticLeft = primaryScreen.Left + (primaryScreen.HRes - syntheticHRes) / 2;
            int syntheticTop = primaryScreen.Top - syntheticVRes;

            List<VirtualScreenLayoutEntry> displays = new List<VirtualScreenLayoutEntry>();
            displays.Add(primaryScreen.ToPhysicalDisplay(mainScreenLogicalX, desiredCanvasY));

            displays.Add(CreateSyntheticDisplay(
                syntheticRatioW,
                syntheticRatioH,
                syntheticLogicalX,
                mainScreenCanvasY,
                syntheticLeft,
                syntheticTop,
                syntheticHRes,
                syntheticVRes,
                displayIdCounter));

            return displays;
        }

        /// <summary>
        /// Reads the primary monitor's WinForms Screen bounds in pixels. The ratio comes from
        /// GetLayoutAspectRatio and the ID from the device name, which fills both DisplayIndex and
        /// DisplayId.
        /// </summary>
        private PrimaryScreenMetadata GetPrimaryScreenMetadata()
        {
            System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
            if (primaryScreen == null)
            {
                throw new InvalidOperationException("Primary screen is unavailable.");
            }

            int displayId = ParseDisplayId(primaryScreen.DeviceName);
            int width = primaryScreen.Bounds.Width;
            int height = primaryScreen.Bounds.Height;
            var (ratioWidth, ratioHeight) = GetLayoutAspectRatio(width, height);

            return new PrimaryScreenMetadata
            {
                Left = primaryScreen.Bounds.Left,
                Top = primaryScreen.Bounds.Top,
                HRes = width,
                VRes = height,
                RatioWidth = ratioWidth,
                RatioHeight = ratioHeight,
                DisplayIndex = displayId,
                DisplayId = displayId
            };
        }

        /// <summary>
        /// Snaps common shapes first: 16:10 and 16:9 within 0.02, then 21:9 and 32:9 within 0.03.
        /// Anything else is reduced by the greatest common divisor. For example, 2560x1080 is
        /// 2.370, which is 0.037 from 21:9, so it reduces by 40 to 64:27; 1280x1024 becomes 5:4.
        /// </summary>
        private static (int Width, int Height) GetLayoutAspectRatio(int width, int height)
        {
            double ratio = (double)width / (double)height;
            if (Math.Abs(ratio - 16d / 10d) < 0.02)
            {
                return (16, 10);
            }

            if (Math.Abs(ratio - 16d / 9d) < 0.02)
            {
                return (16, 9);
            }

            if (Math.Abs(ratio - 21d / 9d) < 0.03)
            {
                return (21, 9);
            }

            if (Math.Abs(ratio - 32d / 9d) < 0.03)
            {
                return (32, 9);
            }

            int divisor = CalculateGreatestCommonDivisor(width, height);
            return (width / divisor, height / divisor);
        }

        /// <summary>
        /// Builds a non-physical entry, writing the display ID into both the index and the ID
        /// fields.
        /// </summary>
        private VirtualScreenLayoutEntry CreateSyntheticDisplay(
            int width,
            int height,
            double x,
            double y,
            int left,
            int top,
            int hRes,
            int vRes,
            int displayId)
        {
            return new VirtualScreenLayoutEntry
            {
                Width = width,
                Height = height,
                X = x,
                Y = y,
                Left = left,
                Top = top,
                HRes = hRes,
                VRes = vRes,
                DisplayIndex = displayId,
                DisplayID = displayId,
                IsPhysicalDisplay = false
            };
        }

        /// <summary>
        /// Extracts the digits after DISPLAY, case-insensitively, so a device name ending in
        /// DISPLAY3 gives 3. Names without such digits fall back to 1.
        /// </summary>
        private static int ParseDisplayId(string deviceName)
        {
            if (!string.IsNullOrWhiteSpace(deviceName))
            {
                Match match = Regex.Match(deviceName, @"DISPLAY(?<id>\d+)", RegexOptions.IgnoreCase);
                if (match.Success && int.TryParse(match.Groups["id"].Value, out int displayId))
                {
                    return displayId;
                }
            }

            return 1;
        }

        /// <summary>
        /// Euclid's algorithm on absolute values. A zero side throws, because no aspect ratio can
        /// be computed from it. For example, 1920 and 1080 pass through remainders 840, 240 and 120
        /// and end at 120.
        /// </summary>
        private static int CalculateGreatestCommonDivisor(int firstValue, int secondValue)
        {
            firstValue = Math.Abs(firstValue);
            secondValue = Math.Abs(secondValue);
            if (firstValue == 0 || secondValue == 0)
            {
                throw new InvalidOperationException("Primary screen resolution is invalid.");
            }

            while (secondValue != 0)
            {
                int remainder = firstValue % secondValue;
                firstValue = secondValue;
                secondValue = remainder;
            }

            return firstValue;
        }
    }
}
