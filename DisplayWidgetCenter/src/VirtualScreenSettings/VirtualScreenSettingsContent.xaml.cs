/*
 * Code-behind for a virtual screen settings view that binds a freshly built view model, offers to
 * install or update a preset wallpaper package with a progress window, recenters four preview
 * scroll viewers, and handles two mouse gestures. Panning drags the nearest ScrollViewer's offsets
 * with the pointer, and custom screen dragging moves a CustomLayoutScreenItem on its Canvas before
 * handing the drop to the view model. Each gesture keeps its own group of fields, filled on button
 * press, read on move and cleared on release or lost capture. Both gestures share one drag
 * threshold, so a short click is not treated as a drag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using DisplayWidgetCenter.CustomComponent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using DisplayWidgetCenter.SpatialScreenSettings;  // SpatialScreenViewModel
using Serilog;
using WPFLocalizeExtension.Engine;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// VirtualScreenSettingsContent.xaml 的交互逻辑
    /// </summary>
    public partial class VirtualScreenSettingsContent : BaseUserControl, IStatefulView
    {
        /// <summary>
        /// Set only by the constructor that takes settings; its Theme and Language are applied
        /// once, at construction.
        /// </summary>
        private readonly DeviceContentSettings _dsettings;
        /// <summary>
        /// Stays null when the parameterless constructor runs outside design mode, which is why
        /// Loaded, Unloaded and the drag commit all check it.
        /// </summary>
        private VirtualScreenSettingsViewModel virtualScreenSettingsViewModel;
        /// <summary>
        /// Assigned by ShowEngineWindow after the user confirms. It can still be null if that
        /// fails, so every use goes through a null check.
        /// </summary>
        private EngineUpdateWindow updateWindow;
        /// <summary>
        /// Set before the await, so a later Loaded on the same instance skips the prompt even while
        /// the first check is still running.
        /// </summary>
        private bool isCheckPresetWallpaperVersion = false;

        /// <summary>
        /// Pan state: _dragStart is the pointer position relative to _dragScrollViewer, and the two
        /// offsets are its scroll offsets at press time. _isDragReady means the button went down on
        /// a pan background; _isDragging means the threshold was crossed.
        /// </summary>
        private Point _dragStart;
        private double _horizontalOffsetStart;
        private double _verticalOffsetStart;
        private bool _isDragging;
        private bool _isDragReady;
        private ScrollViewer _dragScrollViewer;
        /// <summary>
        /// Shared by panning and screen dragging: movement must reach 5 units on at least one axis
        /// before the gesture starts, so small jitter during a click does nothing.
        /// </summary>
        private const double DragThreshold = 5.0;
        /// <summary>
        /// Screen drag state: the item, the element that holds capture and the per-drag handlers,
        /// and the Canvas that gives the coordinate space. Origin is the item's
        /// CanvasLeft/CanvasTop at press; Current is the last position passed to UpdateDrag and is
        /// what gets committed.
        /// </summary>
        private CustomLayoutScreenItem _draggingScreen;
        private FrameworkElement _draggingScreenElement;
        private Canvas _draggingScreenCanvas;
        private Point _screenDragStart;
        private double _screenDragOriginLeft;
        private double _screenDragOriginTop;
        private double _screenDragCurrentLeft;
        private double _screenDragCurrentTop;
        private bool _isScreenDragging;

        /// <summary>
        /// At runtime this constructor creates no view model and sets no DataContext; it does so
        /// only in the designer.
        /// </summary>
        public VirtualScreenSettingsContent()
        {
            InitializeComponent();

            if ( DesignerProperties.GetIsInDesignMode(this) )
            {
                // 设计时创建 ViewModel，以便 WPF 设计器能渲染预览内容。
                virtualScreenSettingsViewModel = new VirtualScreenSettingsViewModel();
                DataContext = virtualScreenSettingsViewModel;
            }
        }

        public VirtualScreenSettingsContent(DeviceContentSettings dSettings)
        {
            InitializeComponent();

            this._dsettings = dSettings;
            VirtualStoreRemnantCleaner.RemoveVirtualScreenMirrorIfPresent();

            this.virtualScreenSettingsViewModel = new VirtualScreenSettingsViewModel();
            // The view model raises this with a mode name such as "GameMode", which is passed on
            // to ResetPreviewScrollToCenter.
            virtualScreenSettingsViewModel.PreviewScrollResetRequested += OnPreviewScrollResetRequested;
            this.DataContext = this.virtualScreenSettingsViewModel;

            // Resources are loaded after the DataContext is set, from the settings passed in.
            this.LoadThemeResources(this._dsettings.Theme);
            this.LoadLanguageResources(this._dsettings.Language);
        }

        /// <summary>
        /// ViewModel 通知需要将 <paramref name="mode"/> 对应的预览 ScrollViewer
        /// 重置到中心位置。调度到 Loaded 优先级，确保布局更新之后再执行。
        /// </summary>
        private void OnPreviewScrollResetRequested(string mode)
        {
            // Loaded priority runs after pending layout work, so ScrollableWidth/Height already
            // reflect the new content when the reset reads them.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                ResetPreviewScrollToCenter(mode);
            }));
        }

        /// <summary>
        /// Because the wallpaper check is awaited first, on the first load OnVirtualScreenLoaded
        /// runs only after the whole prompt and update flow ends, including the two-second
        /// completion pause.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if ( !isCheckPresetWallpaperVersion )
            {
                isCheckPresetWallpaperVersion = true;
                await CheckPresetWallpaperVersionStatus();
            }

            if ( virtualScreenSettingsViewModel != null )
            {
                try
                {
                    // Errors are logged rather than thrown, because an exception escaping an async
                    // void handler would go to the dispatcher unhandled.
                    virtualScreenSettingsViewModel.OnVirtualScreenLoaded();
                }
                catch ( Exception ex )
                {
                    Log.Error("[DisplayWidgetCenter::UserControl_Loaded] Error: " + ex.ToString());
                }
            }

            // 渲染管线完成整个可见树布局后，将每个模式的预览 ScrollViewer 重置到中心位置。
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // These strings must match the mode names that ResetPreviewScrollToCenter compares
                // against; any other name is a no-op.
                ResetPreviewScrollToCenter("WorkMode");
                ResetPreviewScrollToCenter("GameMode");
                ResetPreviewScrollToCenter("Custom1Mode");
                ResetPreviewScrollToCenter("Custom2Mode");
            }));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null-conditional because the view model is absent when the parameterless constructor
            // ran at runtime.
            virtualScreenSettingsViewModel?.OnVirtualScreenUnloaded();
        }

        // 检查是否需要安装或更新预制壁纸包（未安装 / 需要更新时）：
        //   1. 询问用户是否现在安装/更新
        //   2. 调用 SpatialScreenViewModel.UpdatePresetWallpaperAsync(progress)，
        //      进度 0-100 显示在 EngineUpdateWindow 中。
        //   3. 成功后显示完成步骤，2 秒后关闭窗口并刷新预制壁纸；失败时直接关闭窗口。
        private async Task CheckPresetWallpaperVersionStatus()
        {
            try
            {
                var (isNeed, remoteVersion, hasRemoteVersion) = await SpatialScreenViewModel.IsPresetWallpaperNeedUpdateAndCDNVersion();
                bool isInstalled = SpatialScreenViewModel.IsPresetWallpaperPackageExist();

                // Nothing to do only when the package exists and no update is needed. A missing
                // package or a needed update goes on, provided a remote version was resolved.
                if (isInstalled && !isNeed)
                {
                    return;
                }

                if ( !hasRemoteVersion )
                {
                    Log.Information("[DisplayWidgetCenter::CheckPresetWallpaperVersionStatus] No preset wallpaper download link was resolved from the remote version XML. Skipping.");
                    return;
                }

                // Not installed means the install wording; otherwise the update wording. On
                // consent this call has already opened the progress window at step 2.
                bool userAgreed = ShowWindowToAskDownload(isNewInstall: !isInstalled);
                if ( !userAgreed )
                {
                    return;
                }

                Log.Information($"[DisplayWidgetCenter::CheckPresetWallpaperVersionStatus] {(isInstalled ? "Updating" : "Installing")} the preset wallpaper package.");

                // Progress<T> is created here on the UI thread, so its callback runs on that
                // thread and can touch the window. The percent is truncated, e.g. 42.7 becomes 42.
                var progress = new Progress<double>(percent =>
                {
                    UpdateProgressBarUI((long)percent);
                });

                bool success = await SpatialScreenViewModel.UpdatePresetWallpaperAsync(progress);
                if ( success )
                {
                    // Step 3 is the completion view, held for two seconds before closing. Preset
                    // wallpapers are refreshed only after a successful update.
                    updateWindow?.SetStepGrid(3);
                    await Task.Delay(2000);
                    updateWindow?.Close();

                    virtualScreenSettingsViewModel?.RefreshPresetWallpapers();
                }
                else
                {
                    Log.Warning("[DisplayWidgetCenter::CheckPresetWallpaperVersionStatus] The preset wallpaper package was not installed. Preset wallpapers stay unavailable for this session.");
                    // On failure the window is closed at once, with no completion step shown.
                    updateWindow?.Close();
                }
            }
            catch ( Exception ex )
            {
                Log.Error($"[DisplayWidgetCenter::CheckPresetWallpaperVersionStatus] Error: {ex.ToString()}");
                // Closes the progress window whatever step threw, so it is not left open after an
                // error.
                updateWindow?.Close();
            }
        }

        /// <summary>
        /// Returns true only when the dialog ends with OK. In that case it also opens the progress
        /// window using the same title and moves it to step 2.
        /// </summary>
        private bool ShowWindowToAskDownload(bool isNewInstall)
        {
            string title, message;
            if ( isNewInstall )
            {
                title = (LocalizeDictionary.Instance.GetLocalizedObject("InstallPresetWallpaper_String", null, LocalizeDictionary.Instance.Culture) as string);
                message = (LocalizeDictionary.Instance.GetLocalizedObject("InstallPresetWallpaperMessage_String", null, LocalizeDictionary.Instance.Culture) as string);
            }
            else
            {
                title = (LocalizeDictionary.Instance.GetLocalizedObject("UpdateVersion_String", null, LocalizeDictionary.Instance.Culture) as string);
                message = (LocalizeDictionary.Instance.GetLocalizedObject("UpdatePresetWallpaperMessage_String", null, LocalizeDictionary.Instance.Culture) as string);
            }
            // The button caption comes from DeviceStatus.DeviceLanguageDictionary, not from
            // LocalizeDictionary like the title and message.
            string buttonContent = (DeviceStatus.DeviceLanguageDictionary[ "Confirm_String" ] as string);
            // The dialog is sized from this control's Height and Width.
            OkCancelWindow okCancelWindow = new OkCancelWindow(Height, Width, OkCancelWindow.WindowId.ApplyWarning, title, message);
            okCancelWindow.ButtonOk.Content = buttonContent;
            // ShowDialog blocks until the dialog closes, so Result is final when it is read.
            okCancelWindow.ShowDialog();

            if ( okCancelWindow.Result != OkCancelWindow.ButtonId.OK )
            {
                // 用户未确认
                return false;
            }

            ShowEngineWindow(title);
            if (updateWindow != null)
            {
                updateWindow.SetStepGrid(2);
            }

            return true;
        }

        private void ShowEngineWindow(string title)
        {
            try
            {
                // Any exception here is swallowed. updateWindow then keeps whatever value it had,
                // which is why callers check it for null.
                updateWindow = new EngineUpdateWindow(Height, Width, DeviceInfoWindow.DownloadType.Manual, title);

                updateWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // With Owner set to the main window, CenterOwner places the window over it.
                updateWindow.Owner = Application.Current.MainWindow;
                updateWindow.Show();
            }
            catch
            {
            }
        }

        private void UpdateProgressBarUI(long progressBarValue)
        {
            // Progress reported before the window exists, or after it failed to open, is dropped.
            if (updateWindow == null)
            {
                return;
            }
            updateWindow.UpdateProgressBarUI(progressBarValue);
        }

        /// <summary>
        /// 下拉项 PreviewMouseLeftButtonUp 时，将所选比例提交给所属的待添加屏幕。
        /// </summary>
        private void PendingRatioComboBoxItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The item's DataContext is the ratio string, and the owning ComboBox's DataContext is
            // the pending screen that receives it.
            if ( !(sender is ComboBoxItem item) )
            {
                return;
            }
            if ( !(item.DataContext is string selectedRatio) )
            {
                return;
            }
            var owner = ItemsControl.ItemsControlFromItemContainer(item) as ComboBox;
            if ( !(owner?.DataContext is CustomLayoutPendingScreenItem pending) )
            {
                return;
            }
            pending.CommitRatio(selectedRatio);
            // Marking the preview event handled also marks its paired bubbling MouseLeftButtonUp,
            // so ordinary handlers of that click do not run.
            e.Handled = true;
        }

        // ================== 预览面板平移逻辑 ==================
        private void PreviewPanBackground_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ( !(sender is DependencyObject source) )
            {
                return;
            }

            // Panning acts on the nearest ScrollViewer above the background that was pressed.
            var scrollViewer = FindAncestor<ScrollViewer>(source);
            if ( scrollViewer == null )
            {
                return;
            }

            _dragScrollViewer = scrollViewer;
            _dragStart = e.GetPosition(scrollViewer);
            _horizontalOffsetStart = scrollViewer.HorizontalOffset;
            _verticalOffsetStart = scrollViewer.VerticalOffset;
            _isDragReady = true;
            _isDragging = false;
            // Capture keeps the move and up events coming to this ScrollViewer even when the
            // pointer leaves it.
            scrollViewer.CaptureMouse();
            e.Handled = true;
        }

        private void PreviewScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Ignores moves without a pending press, and moves from any viewer other than the one
            // that captured.
            if ( !_isDragReady || !(sender is ScrollViewer scrollViewer) || scrollViewer != _dragScrollViewer )
            {
                return;
            }

            // If the button was released without an up event reaching here, the pan is abandoned.
            if ( e.LeftButton != MouseButtonState.Pressed )
            {
                ResetPreviewPanState(scrollViewer);
                return;
            }

            var position = e.GetPosition(scrollViewer);
            // The delta is start minus current, so the content follows the pointer. Example: start
            // offset 100, pointer moves 30 right, deltaX is -30, new offset 70.
            var delta = _dragStart - position;
            var deltaX = delta.X;
            var deltaY = delta.Y;

            if ( !_isDragging )
            {
                // Until one axis reaches the threshold nothing scrolls. Once crossed, _isDragging
                // stays true even if the pointer comes back near the start.
                if ( Math.Abs(deltaX) < DragThreshold && Math.Abs(deltaY) < DragThreshold )
                {
                    return;
                }

                _isDragging = true;
            }

            scrollViewer.ScrollToHorizontalOffset(_horizontalOffsetStart + deltaX);
            scrollViewer.ScrollToVerticalOffset(_verticalOffsetStart + deltaY);

            e.Handled = true;
        }

        private void PreviewScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ( !(sender is ScrollViewer scrollViewer) || scrollViewer != _dragScrollViewer )
            {
                return;
            }

            // Read before the reset clears it. Only a real pan marks the event handled, so a plain
            // click still reaches the preview's children.
            bool wasDragging = _isDragging;
            ResetPreviewPanState(scrollViewer);

            if ( wasDragging )
            {
                e.Handled = true;
            }
        }

        private void ResetPreviewPanState(ScrollViewer scrollViewer)
        {
            // State is cleared before the null check, so even a null viewer leaves no pending pan.
            _isDragReady = false;
            _isDragging = false;
            _dragScrollViewer = null;

            if ( scrollViewer == null )
            {
                return;
            }

            if ( scrollViewer.IsMouseCaptured )
            {
                scrollViewer.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Checks source itself first, then its visual parents. Returns null when source is null or
        /// no ancestor is a T.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject source) where T : DependencyObject
        {
            while ( source != null )
            {
                if ( source is T typed )
                {
                    return typed;
                }

                source = VisualTreeHelper.GetParent(source);
            }

            return null;
        }

        internal void ResetPreviewScrollToCenter(string mode)
        {
            ScrollViewer scrollViewer = null;

            // Mode names are compared ignoring case; an unknown name leaves scrollViewer null and
            // the method returns.
            if ( string.Equals(mode, "WorkMode", StringComparison.OrdinalIgnoreCase) )
            {
                scrollViewer = WorkModeControlScrollViewer;
            }
            else if ( string.Equals(mode, "GameMode", StringComparison.OrdinalIgnoreCase) )
            {
                scrollViewer = GameModeControlScrollViewer;
            }
            else if ( string.Equals(mode, "Custom1Mode", StringComparison.OrdinalIgnoreCase) )
            {
                scrollViewer = Custom1ModeControlScrollViewer;
            }
            else if ( string.Equals(mode, "Custom2Mode", StringComparison.OrdinalIgnoreCase) )
            {
                scrollViewer = Custom2ModeControlScrollViewer;
            }

            if ( scrollViewer == null )
            {
                return;
            }

            // Forces a layout pass so ScrollableWidth/Height are current. Example: extent 1600
            // with viewport 1000 gives ScrollableWidth 600, so the horizontal offset becomes 300.
            scrollViewer.UpdateLayout();

            var halfWidth = scrollViewer.ScrollableWidth / 2;
            var halfHeight = scrollViewer.ScrollableHeight / 2;
            scrollViewer.ScrollToHorizontalOffset(halfWidth);
            scrollViewer.ScrollToVerticalOffset(halfHeight);
        }

        private void CustomScreen_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ( !(sender is FrameworkElement element) || !(element.DataContext is CustomLayoutScreenItem screen) )
            {
                return;
            }

            // 在按钮（ButtonBase）内按下时不启动拖拽；只有从屏幕区按下时才会开始拖拽。
            if ( FindAncestor<ButtonBase>(e.OriginalSource as DependencyObject) != null )
            {
                return;
            }

            // Positions are measured on the Canvas rather than on the moving element, so the
            // deltas are not skewed as the element shifts.
            var canvas = FindAncestor<Canvas>(element);
            if ( canvas == null )
            {
                return;
            }

            _draggingScreen = screen;
            _draggingScreenElement = element;
            _draggingScreenCanvas = canvas;
            _screenDragStart = e.GetPosition(canvas);
            _screenDragOriginLeft = screen.CanvasLeft;
            _screenDragOriginTop = screen.CanvasTop;
            _screenDragCurrentLeft = _screenDragOriginLeft;
            _screenDragCurrentTop = _screenDragOriginTop;
            _isScreenDragging = false;

            // These handlers live only for one press; EndCustomScreenDrag removes them. Capture
            // keeps events arriving while the pointer is off the element.
            element.MouseMove += CustomScreen_MouseMove;
            element.MouseLeftButtonUp += CustomScreen_MouseLeftButtonUp;
            element.LostMouseCapture += CustomScreen_LostMouseCapture;
            element.CaptureMouse();
            e.Handled = true;
        }

        private void CustomScreen_MouseMove(object sender, MouseEventArgs e)
        {
            if ( _draggingScreen == null || _draggingScreenCanvas == null )
            {
                return;
            }

            // The button was released without the up handler firing, so the drag ends without
            // committing.
            if ( e.LeftButton != MouseButtonState.Pressed )
            {
                EndCustomScreenDrag(false);
                return;
            }

            var position = e.GetPosition(_draggingScreenCanvas);
            // Example: press at (100,50) with origin (200,80); the pointer moves to (130,45),
            // giving moveX 30, which passes the threshold. BeginDrag is called, then
            // UpdateDrag(230,75).
            var moveX = position.X - _screenDragStart.X;
            var moveY = position.Y - _screenDragStart.Y;

            if ( !_isScreenDragging )
            {
                if ( Math.Abs(moveX) < DragThreshold && Math.Abs(moveY) < DragThreshold )
                {
                    return;
                }

                _isScreenDragging = true;
                // BeginDrag runs once, when the threshold is first crossed; a click below the
                // threshold never reaches BeginDrag, UpdateDrag or CancelDrag.
                _draggingScreen.BeginDrag();
            }

            _screenDragCurrentLeft = _screenDragOriginLeft + moveX;
            _screenDragCurrentTop = _screenDragOriginTop + moveY;
            _draggingScreen.UpdateDrag(_screenDragCurrentLeft, _screenDragCurrentTop);
            e.Handled = true;
        }

        private void CustomScreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool wasDragging = _isScreenDragging;
            // Commits the position last sent to UpdateDrag. A press that never crossed the
            // threshold leaves the event unhandled, so it can still work as a click.
            EndCustomScreenDrag(true);

            if ( wasDragging )
            {
                e.Handled = true;
            }
        }

        private void CustomScreen_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Capture lost for any other reason cancels the drag and does not commit.
            EndCustomScreenDrag(false);
        }

        private void EndCustomScreenDrag(bool commit)
        {
            // Fields are copied and cleared before capture is released. ReleaseMouseCapture raises
            // LostMouseCapture, and with the handler already removed and the fields empty, that
            // event cannot re-enter this method.
            var screen = _draggingScreen;
            var element = _draggingScreenElement;
            bool wasDragging = _isScreenDragging;
            double currentLeft = _screenDragCurrentLeft;
            double currentTop = _screenDragCurrentTop;

            _draggingScreen = null;
            _draggingScreenElement = null;
            _draggingScreenCanvas = null;
            _isScreenDragging = false;

            if ( element != null )
            {
                element.MouseMove -= CustomScreen_MouseMove;
                element.MouseLeftButtonUp -= CustomScreen_MouseLeftButtonUp;
                element.LostMouseCapture -= CustomScreen_LostMouseCapture;

                if ( element.IsMouseCaptured )
                {
                    element.ReleaseMouseCapture();
                }
            }

            if ( screen == null || !wasDragging )
            {
                return;
            }

            // Without commit, or with no view model to receive the drop, the item is told to
            // cancel.
            if ( !commit || virtualScreenSettingsViewModel == null )
            {
                screen.CancelDrag();
                return;
            }

            // Converts the dragged canvas top-left into a logical center; TryDropCustomScreen
            // decides whether the drop is accepted.
            screen.GetLogicalCenterForCanvasPosition(currentLeft, currentTop, out var logicalCenterX, out var logicalCenterY);
            virtualScreenSettingsViewModel.TryDropCustomScreen(screen, logicalCenterX, logicalCenterY);
        }
    }
}
