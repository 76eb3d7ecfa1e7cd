/*
 * Shows a display number in a small window pinned near the bottom-left corner of that screen's
 * working area. Loaded hides the window and caches its handle. SetDeviceNumber sets the label and
 * moves the window, and SetWindowShow and SetWindowHide toggle visibility. Each UI change goes
 * through Dispatcher.Invoke, so callers may be on other threads.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    public partial class ShowNumberWindow : Window
    {
        IntPtr myHandle = IntPtr.Zero;
        public ShowNumberWindow()
        {
            InitializeComponent();


        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() => Visibility = Visibility.Hidden);
            // The handle stays IntPtr.Zero until this runs, so any positioning must come after
            // Loaded.
            myHandle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// 指定これから表示したい、画面番号を指定します。
        /// 同時に、位置も調整します。
        /// </summary>
        /// <param name="number">設定される画面番号</param>
        public void SetDeviceNumber(uint number)
        {
            Dispatcher.Invoke(() => LabelNumber.Content = number.ToString());

            SetWindowPosition(number);
        }

        public void SetWindowShow()
        {
            Dispatcher.Invoke(() => Visibility = Visibility.Visible);
        }
        /// <summary>
        /// 表示されたウィンドウを、非表示にすることができます。
        /// </summary>
        public void SetWindowHide()
        {
            Dispatcher.Invoke(() => Visibility = Visibility.Hidden);
        }

        public void SetWindowPosition(uint dIndex)
        {
            // Numbers are 1-based: 1 selects Screen.AllScreens[0].
            dIndex = dIndex - 1;
            int posX = Screen.AllScreens[(int)dIndex].WorkingArea.Left;
            int posY = Screen.AllScreens[(int)dIndex].WorkingArea.Top;
            int width = Screen.AllScreens[(int)dIndex].WorkingArea.Width;
            int height = Screen.AllScreens[(int)dIndex].WorkingArea.Height;

            Int32 newX = posX + 20;
            // For a working area at (0,0) with height 1040, the 450x307 window lands at (20, 713),
            // and its bottom edge sits 20 pixels above the bottom of the working area.
            Int32 newY = posY + height - 327;
            Int32 newWidth = 450;
            Int32 newHeight = 307;
            SetWindowPositionAndSize(myHandle, newX, newY, newWidth, newHeight);
        }


        public void SetWindowPositionAndSize(IntPtr hWnd, int x, int y, int width, int height)
        {
            WindowController.MoveWindow(hWnd, x, y, width, height, true);
            Topmost = true;
        }
    }
}
