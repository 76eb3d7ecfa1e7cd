/*
 * Code-behind for the tracker view that only builds the controls declared in its XAML markup.
 */
using System.Windows.Controls;

namespace DisplayWidgetCenter.GameAssistSettings.View
{
    /// <summary>
    /// FreeTrackerView.xaml 的互動邏輯
    /// </summary>
    public partial class FreeTrackerView : UserControl
    {
        public FreeTrackerView()
        {
            InitializeComponent();
        }
    }
}
