/*
 * Code-behind for the system settings page, which keeps only view work and leaves the settings
 * logic to a SystemSettingsViewModel it creates itself. The settings constructor builds the view
 * model and sets it as DataContext. It then subscribes to the view model's property changes, to
 * toggle three log-collection loading indicators, and to its scroll request, to animate the scroll
 * viewer to the bottom. Theme and language resources load at construction and again through
 * ApplyDeviceContentSettings. On load the page sets label font weights from the device language
 * code and writes a log entry. On unload it stops the view model's position sensor polling.
 */
using DisplayWidgetCenter.CustomComponent;
using DisplayWidgetCenter.Helper;
using Serilog;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DisplayWidgetCenter.SystemSettings
{
    /// <summary>
    /// SystemSettingsContent.xaml 的互動邏輯
    /// 使用 MVVM 架構，View 只保留 UI 專屬邏輯
    /// 所有業務邏輯已移至 SystemSettingsViewModel
    /// </summary>
    public partial class SystemSettingsContent : BaseUserControl, IStatefulView
    {
        private readonly DeviceContentSettings _dsettings;

        // ViewModel 實例
        public SystemSettingsViewModel ViewModel { get; private set; }

        /// <summary>
        /// This constructor creates no view model and subscribes to nothing. That is why the
        /// Loaded, Unloaded and volume handlers check ViewModel for null.
        /// </summary>
        public SystemSettingsContent()
        {
            InitializeComponent();

            // 設計時使用
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
        }

        public SystemSettingsContent(DeviceContentSettings dSettings)
        {
            InitializeComponent();

            _dsettings = dSettings;

            // 創建並設置 ViewModel
            ViewModel = new SystemSettingsViewModel(Application.Current.MainWindow as MainWindow);
            // The XAML bindings resolve against the view model only after this assignment, so it
            // must come before anything that depends on binding.
            this.DataContext = ViewModel;

            // 訂閱 ViewModel 的屬性變更以處理 ROGLoading 的顯示
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // 訂閱 ViewModel 的捲動請求
            ViewModel.ScrollToBottomRequested += OnScrollToBottomRequested;

            // 載入主題資源
            LoadThemeResources(_dsettings.Theme);
            LoadLanguageResources(_dsettings.Language);
        }

        /// <summary>
        /// Reloads the theme and language resources from the page's refreshed settings, as the
        /// constructor loads them.
        /// </summary>
        public void ApplyDeviceContentSettings(DeviceContentSettings dSettings)
        {
            LoadThemeResources(dSettings.Theme);
            LoadLanguageResources(dSettings.Language);
        }

        /// <summary>
        /// ViewModel 屬性變更處理
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the three log-collecting visibility properties matter here, and all three
            // indicators are refreshed whichever of them changed. Invoke runs synchronously, so
            // the thread raising the event waits until the UI has applied the values.
            if (e.PropertyName == nameof(SystemSettingsViewModel.IsCollectingLogVisible) ||
                e.PropertyName == nameof(SystemSettingsViewModel.IsCollectingLogSTDVisible) ||
                e.PropertyName == nameof(SystemSettingsViewModel.IsCollectingLogProArtVisible))
            {
                // 这个请求来自后台线程,需要切换到UI线程
                this.Dispatcher.Invoke(() =>
                {
                    ROGLoading.Visibility = ViewModel.IsCollectingLogVisible;
                    STDLoading.Visibility = ViewModel.IsCollectingLogSTDVisible;
                    ProArtLoading.Visibility = ViewModel.IsCollectingLogProArtVisible;
                });
            }
        }

        /// <summary>
        /// 捲動到底部請求處理 - 使用動畫效果
        /// </summary>
        private void OnScrollToBottomRequested(object sender, EventArgs e)
        {
            // Loaded priority runs after pending layout, so ScrollableHeight already includes
            // content that was just made visible when the request fired.
            this.Dispatcher.InvokeAsync(() =>
            {
                // 清除任何现有的动画
                ContentScrollViewer.BeginAnimation(
                    ScrollViewerBehavior.AnimatedVerticalOffsetProperty, null);

                // 设置动画的起始值为当前值
                ScrollViewerBehavior.SetAnimatedVerticalOffset(
                    ContentScrollViewer, ContentScrollViewer.VerticalOffset);

                // 计算目标偏移量
                double target = ContentScrollViewer.ScrollableHeight;

                // 创建平滑的动画效果
                var animation = new DoubleAnimation
                {
                    From = ContentScrollViewer.VerticalOffset,
                    To = target,
                    Duration = new Duration(TimeSpan.FromMilliseconds(400)),
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
                    FillBehavior = FillBehavior.Stop // 动画结束后停止
                };

                // 动画完成后的处理
                animation.Completed += (s, args) =>
                {
                    // 确保最终滚动位置准确到达底部
                    ScrollViewerBehavior.SetAnimatedVerticalOffset(ContentScrollViewer, target);

                    // 清除动画并让系统恢复正常滚动
                    ContentScrollViewer.BeginAnimation(
                        ScrollViewerBehavior.AnimatedVerticalOffsetProperty, null);
                };

                // 开始动画
                ContentScrollViewer.BeginAnimation(
                    ScrollViewerBehavior.AnimatedVerticalOffsetProperty, animation);
            }, DispatcherPriority.Loaded);
        }

        /// <summary>
        /// The view model handles the transition when the slider is released; the handler does
        /// nothing when there is no view model or no command.
        /// </summary>
        private void Volume_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // 触发 ViewModel 的过渡命令
            ViewModel?.VolumeMouseUpCommand?.Execute(null);
        }

        /// <summary>
        /// 設置語言字體樣式
        /// </summary>
        private void SetLanguageFontWeight()
        {
            // Language codes 13 and 1 get Heavy, and every other code gets Medium. The weight is
            // applied to each label listed below, so a new label needs a line here to match.
            var fontWeight = DeviceStatus.DeviceLanguageCode == 13 || DeviceStatus.DeviceLanguageCode == 1
                ? FontWeights.Heavy
                : FontWeights.Medium;

            DisplayHDR.FontWeight = fontWeight;
            AutoHideBar.FontWeight = fontWeight;
            BackgroundColor.FontWeight = fontWeight;
            PowerSettings.FontWeight = fontWeight;
            InputSelectLabel.FontWeight = fontWeight;
            VolumeLabel.FontWeight = fontWeight;
            AppVersion.FontWeight = fontWeight;
            SelectLang.FontWeight = fontWeight;
            SelectTheme.FontWeight = fontWeight;
            AutoLaunch.FontWeight = fontWeight;
            InfoLog.FontWeight = fontWeight;
            EulaLabel.FontWeight = fontWeight;
            PrivacyPolicyLabel.FontWeight = fontWeight;
            FactoryResetLabel.FontWeight = fontWeight;
        }

        /// <summary>
        /// This handler is async void, so the try/catch is the only place an exception from the
        /// awaited work can be caught and logged. The font weights are set before the await, on the
        /// UI thread.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            SetLanguageFontWeight();
            try
            {
                // 这里只需要记录日志
                await Task.Run(() =>
                {
                    Log.Information("[SystemSettingsContent::UserControl_Loaded] View loaded.");
                });
            }
            catch (Exception ex)
            {
                Log.Error("[SystemSettingsContent::UserControl_Loaded] " + ex.ToString());
            }
        }

        /// <summary>
        /// 当页面卸载时停止轮询
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Without this call polling would keep running after the page leaves the visual tree.
            ViewModel?.StopPositionSensorPolling();
        }
    }
}
