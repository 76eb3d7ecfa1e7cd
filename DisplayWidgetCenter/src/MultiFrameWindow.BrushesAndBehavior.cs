/*
 * Holds three frozen brushes in dark, gray and white, plus a three-value Behavior enum for
 * MultiFrameWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static DisplayWidgetCenter.MultiFrameWindow;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        private static readonly SolidColorBrush BrushDark = MakeFrozenBrush("#1e1e1e");
        private static readonly SolidColorBrush BrushGray = MakeFrozenBrush("#696969");
        private static readonly SolidColorBrush BrushWhite = MakeFrozenBrush("#ffffff");

        /// <summary>
        /// Values start at 1, so the enum's default of 0 matches none of the named members.
        /// </summary>
        private enum Behavior
        {
            Enter = 1,
            Leave = 2,
            Up = 3
        }

    }
}
