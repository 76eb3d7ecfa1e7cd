using System.Windows;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for MultiFrameWindow.xaml
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Values start at 1, so a default Behavior of 0 matches no member.
        /// </summary>
        private enum Behavior { Enter = 1, Leave = 2, Up = 3}
    }
}
