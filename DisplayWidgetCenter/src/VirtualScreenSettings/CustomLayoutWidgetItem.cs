/*
 * Describes the performance widget on the custom layout canvas: a fixed logical rectangle of 16 by
 * 7.5, or 240 by 112.5 canvas pixels, whose centre is set once at construction. Its canvas
 * position uses the same helpers as the screens. ToPlacement turns the centre into a
 * PerformanceWidgetPlacement, with the constant 1.0 as its third argument.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    // Mutable workspace for the fixed-size performance widget.
    public sealed class CustomLayoutWidgetItem : ObservableObject
    {
        internal const double LogicalWidth = 16.0;
        internal const double LogicalHeight = 7.5;

        internal CustomLayoutWidgetItem(string mode, double logicalCenterX, double logicalCenterY)
        {
            Mode = mode;
            LogicalCenterX = logicalCenterX;
            LogicalCenterY = logicalCenterY;
        }

        public string Mode { get; }

        internal double LogicalCenterX { get; }

        internal double LogicalCenterY { get; }

        internal CustomLayoutRect Rect => CustomLayoutRect.FromCenter(LogicalCenterX, LogicalCenterY, LogicalWidth, LogicalHeight);

        public double VisualWidth => LogicalWidth * 15.0;

        public double VisualHeight => LogicalHeight * 15.0;

        /// <summary>
        /// The left edge is the centre minus 8 logical units, before conversion to canvas
        /// coordinates.
        /// </summary>
        public double CanvasLeft => VirtualScreenSettingsViewModel.ToCustomCanvasLeft(LogicalCenterX - LogicalWidth / 2.0);

        public double CanvasTop => VirtualScreenSettingsViewModel.ToCustomCanvasTop(LogicalCenterY - LogicalHeight / 2.0);

        internal PerformanceWidgetPlacement ToPlacement()
        {
            return new PerformanceWidgetPlacement(LogicalCenterX, LogicalCenterY, 1.0);
        }
    }
}
