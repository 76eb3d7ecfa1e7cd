/*
 * Shows a small topmost window holding a display number near the lower-left corner of that
 * display's working area. Callers set the number, which also moves the window, and then show or
 * hide it. Each UI change goes through Dispatcher.Invoke, which runs it synchronously on the
 * window's thread, so other threads may call these methods. Positioning uses the native handle
 * captured on load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace DisplayWidgetCenter
{
    public partial class ShowNumberWindow : System.Windows.Window
    {
        /// <summary>
        /// This stays IntPtr.Zero until MainWindow_Loaded runs, so positioning the window before it
        /// loads passes a zero handle.
        /// </summary>
        private IntPtr myHandle = IntPtr.Zero;
        #region ----Initialize----
        public ShowNumberWindow()
        {
            this.InitializeComponent();
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Hidden as soon as it loads, so the window stays invisible until SetWindowShow.
            Action action = () => { this.Visibility = Visibility.Hidden; };
            this.Dispatcher.Invoke(action);
            myHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
        }
        #endregion
        #region ----Event----
        /// <summary>
        /// The number also serves as the 1-based screen index used for positioning.
        /// </summary>
        public void SetDeviceNumber(uint number)
        {
            Action action = () => { LabelNumber.Content = number.ToString(); };
            this.Dispatcher.Invoke(action);
            SetWindowPosition(number);
        }
        public void SetWindowShow()
        {
            Action action = () => { this.Visibility = Visibility.Visible; };
            this.Dispatcher.Invoke(action);
        }
        public void SetWindowHide()
        {
            Action action = () => { this.Visibility = Visibility.Hidden; };
            this.Dispatcher.Invoke(action);
        }
        public void SetWindowPosition(uint dIndex)
        {
            try
            {
                // Converts the 1-based number to an index into Screen.AllScreens. A number of 0
                // wraps to uint.MaxValue, and any index past the last screen throws. The catch
                // only logs this, leaving the window where it was.
                dIndex -= 1;

                int dX, dY, dWidth, dHeight;
                dX = System.Windows.Forms.Screen.AllScreens[dIndex].WorkingArea.Left;
                dY = System.Windows.Forms.Screen.AllScreens[dIndex].WorkingArea.Top;
                dWidth = System.Windows.Forms.Screen.AllScreens[dIndex].WorkingArea.Width;
                dHeight = System.Windows.Forms.Screen.AllScreens[dIndex].WorkingArea.Height;

                int offsetX = 20;
                int offsetY = 20;
                int xSpacing = 450;
                int ySpacing = 307;

                // For example, a working area with Left 0, Top 0 and Height 1040 gives x 20 and y
                // 1040 - 307 - 20 = 713. That places a 450×307 window 20 pixels in from the left
                // and bottom edges.
                SetWindowPositionAndSize(myHandle, dX + offsetX, dY + dHeight - ySpacing - offsetY, xSpacing, ySpacing);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SetWindowPosition] Error: " + ex.ToString());
            }
        }
        public void SetWindowPositionAndSize(IntPtr hWnd, int x, int y, int width, int height)
        {
            WindowController.MoveWindow(hWnd, x, y, width, height, true);
            this.Topmost = true;
        }
    }
    #endregion
}
