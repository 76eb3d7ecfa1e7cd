/*
 * Models a placeholder shown beside one side of a host screen while the user chooses what to add
 * there. It first offers a kind, the performance widget or a screen depending on the constructor
 * arguments, and then a ratio. Picking the widget, or a ratio that differs from the stored one,
 * hands the item to the owning view model through CommitPendingCustomWidget or
 * CommitPendingCustomScreen, and a guard allows only one commit. Its size and canvas position are
 * worked out from the owner's placement search on every read, so the owner calls
 * NotifyLayoutStateChanged after layout changes to refresh bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using DisplayWidgetCenter.Pages.VirtualScreenSettings.Language;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    // A temporary custom layout screen. It is not logical data and is never projected until
    // its aspect ratio is selected and immediately committed into a regular screen.
    public sealed class CustomLayoutPendingScreenItem : ObservableObject
    {
        private readonly VirtualScreenSettingsViewModel _owner;
        private string _selectedRatio;
        private bool _isChoosingKind;
        private bool _isKindDropDownOpen;
        private bool _isRatioDropDownOpen;
        private CustomLayoutAddItemOption _selectedKind;
        /// <summary>
        /// Both commit paths share this flag, so the item commits at most once, whichever path runs
        /// first.
        /// </summary>
        private bool _isCommitted;

        internal CustomLayoutPendingScreenItem(
            VirtualScreenSettingsViewModel owner,
            string mode,
            CustomLayoutScreenItem host,
            CustomLayoutSide side,
            string previewRatio,
            bool canAddWidget)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            Mode = mode;
            Host = host;
            Side = side;
            _selectedRatio = previewRatio;

            // The widget option appears only when canAddWidget is true, and the screen option only
            // when a preview ratio exists.
            var options = new List<CustomLayoutAddItemOption>();
            if (canAddWidget)
            {
                options.Add(new CustomLayoutAddItemOption(
                    CustomLayoutAddItemKind.PerformanceWidget,
                    VirtualScreenString.PerformanceWidget_String));
            }
            if (previewRatio != null)
            {
                options.Add(new CustomLayoutAddItemOption(
                    CustomLayoutAddItemKind.Screen,
                    VirtualScreenString.Screen_String));
            }

            KindOptions = options;
            // Without a widget option, the kind step is skipped and the ratio list opens at once.
            _isChoosingKind = canAddWidget;
            _isKindDropDownOpen = _isChoosingKind;
            _isRatioDropDownOpen = !_isChoosingKind;
        }

        public string Mode { get; }
        internal CustomLayoutScreenItem Host { get; }
        internal CustomLayoutSide Side { get; }
        internal string PreviewRatio => _selectedRatio;
        private bool HasPreviewRatio => _selectedRatio != null;
        /// <summary>
        /// With no preview ratio, the placeholder takes the widget's fixed logical size of 16 by
        /// 7.5.
        /// </summary>
        private double PreviewLogicalWidth => HasPreviewRatio
            ? VirtualScreenSettingsViewModel.GetRatioLogicalWidth(PreviewRatio)
            : CustomLayoutWidgetItem.LogicalWidth;
        private double PreviewLogicalHeight => HasPreviewRatio
            ? VirtualScreenSettingsViewModel.GetRatioLogicalHeight(PreviewRatio)
            : CustomLayoutWidgetItem.LogicalHeight;

        // The magnetic screen button previews its final rectangle before the ratio is confirmed.
        public double ScreenContainerWidth => ScreenVisualWidth;
        public double ScreenContainerHeight => ScreenVisualHeight;
        /// <summary>
        /// Uses 15 canvas pixels per logical unit; for example, a preview 16 units wide is 240
        /// pixels wide.
        /// </summary>
        public double ScreenVisualWidth => PreviewLogicalWidth * 15.0;
        public double ScreenVisualHeight => PreviewLogicalHeight * 15.0;
        public System.Collections.Generic.IReadOnlyList<CustomLayoutAddItemOption> KindOptions { get; }
        public bool IsChoosingKind
        {
            get => _isChoosingKind;
            private set => SetProperty(ref _isChoosingKind, value);
        }
        public bool IsKindDropDownOpen
        {
            get => _isKindDropDownOpen;
            set => SetProperty(ref _isKindDropDownOpen, value);
        }

        // Choosing the widget removes this placeholder immediately. Choosing Screen leaves the
        // placeholder in place and exposes the ratio selector.
        public CustomLayoutAddItemOption SelectedKind
        {
            get => _selectedKind;
            set
            {
                // Null is ignored, and so is choosing the current option again, because
                // SetProperty returns false when the value is unchanged.
                if (value == null || !SetProperty(ref _selectedKind, value))
                {
                    return;
                }

                if (value.Kind == CustomLayoutAddItemKind.PerformanceWidget)
                {
                    CommitWidget();
                    return;
                }

                // Opening the ratio list is queued at Loaded priority on the current dispatcher.
                // It therefore runs after the binding and render work already queued, not inside
                // this selection handler.
                IsChoosingKind = false;
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    DispatcherPriority.Loaded,
                    new Action(() => IsRatioDropDownOpen = true));
            }
        }

        /// <summary>
        /// The list is requested from the owner on each read, so it follows the current layout.
        /// </summary>
        public IEnumerable<string> VisibleRatioOptions =>
            _owner.GetAvailableCustomRatios(Mode, Host, Side);
        public bool IsRatioDropDownOpen
        {
            get => _isRatioDropDownOpen;
            set => SetProperty(ref _isRatioDropDownOpen, value);
        }

        // The temporary preview is made real as soon as a ratio is selected.
        public string SelectedRatio
        {
            get => _selectedRatio;
            set
            {
                // Blank values are ignored, which keeps a cleared selection from committing.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                string normalizedRatio = VirtualScreenSettingsViewModel.NormalizeCustomRatio(value);
                // Commits only when the normalized ratio differs from the stored one. The initial
                // preview ratio is already stored, so selecting that same value raises no change.
                if (SetProperty(ref _selectedRatio, normalizedRatio))
                {
                    CommitRatio(normalizedRatio);
                }
            }
        }
        /// <summary>
        /// The left edge is the placement centre minus half the preview width, converted to canvas
        /// coordinates by the owner's helper.
        /// </summary>
        public double CanvasLeft => VirtualScreenSettingsViewModel.ToCustomCanvasLeft(
            PlacementCenterX - PreviewLogicalWidth / 2.0);
        public double CanvasTop => VirtualScreenSettingsViewModel.ToCustomCanvasTop(
            PlacementCenterY - PreviewLogicalHeight / 2.0);

        private double PlacementCenterX => GetPlacement().X;
        private double PlacementCenterY => GetPlacement().Y;

        /// <summary>
        /// The screen placement is searched with the preview ratio, and the widget placement is
        /// used otherwise. When the owner finds no place, the preview falls back to the grid centre
        /// at 67, 27.5.
        /// </summary>
        private CustomLayoutCenter GetPlacement()
        {
            return HasPreviewRatio
                ? (_owner.TryGetCustomScreenPlacement(Mode, Host, Side, PreviewRatio, out var placement)
                    ? placement
                    : new CustomLayoutCenter(
                        CustomLayoutGeometry.LayoutCenterX,
                        CustomLayoutGeometry.LayoutCenterY))
                : (_owner.TryGetCustomWidgetPlacement(Mode, Host, Side, out var widgetPlacement)
                    ? widgetPlacement
                    : new CustomLayoutCenter(
                        CustomLayoutGeometry.LayoutCenterX,
                        CustomLayoutGeometry.LayoutCenterY));
        }

        /// <summary>
        /// The guard stops a second call, or a later widget commit, from reaching the owner.
        /// </summary>
        public void CommitRatio(string ratio)
        {
            if (_isCommitted)
            {
                return;
            }

            _isCommitted = true;
            _owner.CommitPendingCustomScreen(this, ratio);
        }

        private void CommitWidget()
        {
            if (_isCommitted)
            {
                return;
            }

            _isCommitted = true;
            _owner.CommitPendingCustomWidget(this);
        }

        /// <summary>
        /// Each listed property is worked out from the owner's state rather than stored here, so
        /// each must be raised again for bindings to pick up a changed layout.
        /// </summary>
        internal void NotifyLayoutStateChanged()
        {
            OnPropertyChanged(nameof(VisibleRatioOptions));
            OnPropertyChanged(nameof(ScreenContainerWidth));
            OnPropertyChanged(nameof(ScreenContainerHeight));
            OnPropertyChanged(nameof(ScreenVisualWidth));
            OnPropertyChanged(nameof(ScreenVisualHeight));
            OnPropertyChanged(nameof(CanvasLeft));
            OnPropertyChanged(nameof(CanvasTop));
        }
    }
}
