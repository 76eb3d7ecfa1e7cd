/*
 * Holds one display's ratio and logical centre for the custom layout canvas, and exposes its size
 * and position for binding at 15 canvas pixels per logical unit. Dragging is kept apart from the
 * logical position: BeginDrag copies the current canvas position, UpdateDrag moves only the Render
 * coordinates, and MoveTo or CancelDrag ends the drag. After construction, only MoveTo changes the
 * stored centre. The item owns one add option per side and passes layout-change notifications down
 * to them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using DisplayWidgetCenter.Pages.VirtualScreenSettings.Language;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    // Mutable workspace for one physical display. Its rectangle is in logical units, while
    // CanvasLeft and CanvasTop are measured from the top-left edge of the fixed canvas.
    public sealed class CustomLayoutScreenItem : ObservableObject
    {
        private readonly string _ratio;
        private int _displayNumber;
        private double _logicalCenterX;
        private double _logicalCenterY;
        private bool _isDragging;
        private double _dragCanvasLeft;
        private double _dragCanvasTop;

        /// <summary>
        /// The owner is handed only to the four edge options; the item does not keep it.
        /// </summary>
        internal CustomLayoutScreenItem(
            VirtualScreenSettingsViewModel owner,
            string mode,
            string ratio,
            double logicalCenterX,
            double logicalCenterY)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            Mode = mode;
            // Stored in normalized form, so Ratio and the size lookups use the normalized value.
            _ratio = VirtualScreenSettingsViewModel.NormalizeCustomRatio(ratio);
            _logicalCenterX = logicalCenterX;
            _logicalCenterY = logicalCenterY;
            AddUpOption = new CustomLayoutAddScreenEdgeOption(owner, mode, this, CustomLayoutSide.Up);
            AddDownOption = new CustomLayoutAddScreenEdgeOption(owner, mode, this, CustomLayoutSide.Down);
            AddLeftOption = new CustomLayoutAddScreenEdgeOption(owner, mode, this, CustomLayoutSide.Left);
            AddRightOption = new CustomLayoutAddScreenEdgeOption(owner, mode, this, CustomLayoutSide.Right);
        }

        public string Mode { get; }
        public string Ratio => _ratio;
        public CustomLayoutAddScreenEdgeOption AddUpOption { get; }
        public CustomLayoutAddScreenEdgeOption AddDownOption { get; }
        public CustomLayoutAddScreenEdgeOption AddLeftOption { get; }
        public CustomLayoutAddScreenEdgeOption AddRightOption { get; }
        internal double LogicalCenterX => _logicalCenterX;
        internal double LogicalCenterY => _logicalCenterY;
        internal double LogicalWidth => VirtualScreenSettingsViewModel.GetRatioLogicalWidth(_ratio);
        internal double LogicalHeight => VirtualScreenSettingsViewModel.GetRatioLogicalHeight(_ratio);
        internal CustomLayoutRect Rect => CustomLayoutRect.FromCenter(_logicalCenterX, _logicalCenterY, LogicalWidth, LogicalHeight);

        // The visual size uses the same 15 canvas px per logical unit scale.
        public double ScreenContainerWidth => ScreenVisualWidth;
        public double ScreenContainerHeight => ScreenVisualHeight;
        public double ScreenVisualWidth => LogicalWidth * 15.0;
        public double ScreenVisualHeight => LogicalHeight * 15.0;

        public double CanvasLeft => VirtualScreenSettingsViewModel.ToCustomCanvasLeft(_logicalCenterX - LogicalWidth / 2.0);
        public double CanvasTop => VirtualScreenSettingsViewModel.ToCustomCanvasTop(_logicalCenterY - LogicalHeight / 2.0);
        /// <summary>
        /// During a drag, the view follows the drag position; otherwise it uses the position worked
        /// out from the logical centre.
        /// </summary>
        public double RenderCanvasLeft => _isDragging ? _dragCanvasLeft : CanvasLeft;
        public double RenderCanvasTop => _isDragging ? _dragCanvasTop : CanvasTop;

        public bool IsDragging
        {
            get => _isDragging;
            private set
            {
                // Changing the flag switches the source that RenderCanvasLeft and RenderCanvasTop
                // read from, so the position properties are raised again.
                if (SetProperty(ref _isDragging, value))
                    NotifyCanvasPositionChanged();
            }
        }

        public int DisplayNumber
        {
            get => _displayNumber;
            set => SetProperty(ref _displayNumber, value);
        }

        internal void BeginDrag()
        {
            // Starting from the current position keeps the item from jumping before the first
            // UpdateDrag.
            _dragCanvasLeft = CanvasLeft;
            _dragCanvasTop = CanvasTop;
            IsDragging = true;
        }

        internal void UpdateDrag(double canvasLeft, double canvasTop)
        {
            // Updates outside a drag are dropped, so a late pointer event cannot move an item that
            // is not being dragged.
            if (!_isDragging)
            {
                return;
            }

            // Only the Render properties change; CanvasLeft and CanvasTop still reflect the
            // logical centre.
            _dragCanvasLeft = canvasLeft;
            _dragCanvasTop = canvasTop;
            OnPropertyChanged(nameof(RenderCanvasLeft));
            OnPropertyChanged(nameof(RenderCanvasTop));
        }

        internal void CancelDrag()
        {
            IsDragging = false;
        }

        internal void MoveTo(double logicalCenterX, double logicalCenterY)
        {
            _logicalCenterX = logicalCenterX;
            _logicalCenterY = logicalCenterY;
            // Also notifies explicitly, because the IsDragging setter raises nothing when the item
            // was not being dragged.
            IsDragging = false;
            NotifyCanvasPositionChanged();
        }

        /// <summary>
        /// The inverse of the canvas mapping, treating canvas 0 as the grid's left and top edges.
        /// Example: a canvasLeft of 480 with a width of 16 units gives 480 / 15 + 27 + 8 = 67, the
        /// grid centre.
        /// </summary>
        internal void GetLogicalCenterForCanvasPosition(
            double canvasLeft,
            double canvasTop,
            out double logicalCenterX,
            out double logicalCenterY)
        {
            logicalCenterX = canvasLeft / 15.0 +
                CustomLayoutGeometry.GridLeft + LogicalWidth / 2.0;
            logicalCenterY = canvasTop / 15.0 +
                CustomLayoutGeometry.GridTop + LogicalHeight / 2.0;
        }

        internal void NotifyCanvasPositionChanged()
        {
            OnPropertyChanged(nameof(CanvasLeft));
            OnPropertyChanged(nameof(CanvasTop));
            OnPropertyChanged(nameof(RenderCanvasLeft));
            OnPropertyChanged(nameof(RenderCanvasTop));
        }

        /// <summary>
        /// Also notifies each edge option, because their availability depends on the same layout.
        /// </summary>
        internal void NotifyLayoutStateChanged()
        {
            OnPropertyChanged(nameof(ScreenContainerWidth));
            OnPropertyChanged(nameof(ScreenContainerHeight));
            OnPropertyChanged(nameof(ScreenVisualWidth));
            OnPropertyChanged(nameof(ScreenVisualHeight));
            NotifyCanvasPositionChanged();
            AddUpOption.NotifyLayoutStateChanged();
            AddDownOption.NotifyLayoutStateChanged();
            AddLeftOption.NotifyLayoutStateChanged();
            AddRightOption.NotifyLayoutStateChanged();
        }
    }
}
