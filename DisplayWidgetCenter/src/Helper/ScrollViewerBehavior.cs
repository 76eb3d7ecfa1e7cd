using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter.Helper
{
    /// <summary>
    /// ScrollViewer.VerticalOffset can't be animated; this attached property can, and scrolls the
    /// ScrollViewer it is set on to each value it takes.
    /// </summary>
    public static class ScrollViewerBehavior
    {
        public static readonly DependencyProperty AnimatedVerticalOffsetProperty =
            DependencyProperty.RegisterAttached("AnimatedVerticalOffset", typeof(double), typeof(ScrollViewerBehavior),
                new PropertyMetadata(0.0, (d, e) => (d as ScrollViewer)?.ScrollToVerticalOffset((double)e.NewValue)));

        public static double GetAnimatedVerticalOffset(DependencyObject obj) => (double)obj.GetValue(AnimatedVerticalOffsetProperty);

        public static void SetAnimatedVerticalOffset(DependencyObject obj, double value) => obj.SetValue(AnimatedVerticalOffsetProperty, value);
    }
}
