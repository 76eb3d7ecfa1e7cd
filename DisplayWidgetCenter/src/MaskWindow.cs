using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Preview of a multi-frame region: a translucent, click-through window that MultiFrameWindow
    /// shows over the region of the hovered monitor while a layout button is hovered, and hides on
    /// leave or drop. The frame codes are the ones SetControlFramePosition places windows by (tens
    /// digit = layout, last digit = region; 0 = whole working area).
    /// </summary>
    public class MaskWindow : Window
    {
        // Region of each frame code in sixths of the working area: x, y, width, height.
        private static readonly Dictionary<uint, int[]> Regions = new Dictionary<uint, int[]>
        {
            { 0, new[] { 0, 0, 6, 6 } },
            { 11, new[] { 0, 0, 6, 3 } }, { 12, new[] { 0, 3, 6, 3 } },
            { 21, new[] { 0, 0, 3, 6 } }, { 22, new[] { 3, 0, 3, 6 } },
            { 31, new[] { 0, 0, 4, 6 } }, { 32, new[] { 4, 0, 2, 6 } },
            { 41, new[] { 0, 0, 2, 6 } }, { 42, new[] { 2, 0, 4, 6 } },
            { 51, new[] { 0, 0, 6, 4 } }, { 52, new[] { 0, 4, 6, 2 } },
            { 61, new[] { 0, 0, 6, 2 } }, { 62, new[] { 0, 2, 6, 4 } },
            { 71, new[] { 0, 0, 3, 3 } }, { 72, new[] { 0, 3, 3, 3 } }, { 73, new[] { 3, 0, 3, 6 } },
            { 81, new[] { 0, 0, 3, 6 } }, { 82, new[] { 3, 0, 3, 3 } }, { 83, new[] { 3, 3, 3, 3 } },
            { 91, new[] { 0, 0, 6, 3 } }, { 92, new[] { 0, 3, 3, 3 } }, { 93, new[] { 3, 3, 3, 3 } },
            { 101, new[] { 0, 0, 3, 3 } }, { 102, new[] { 3, 0, 3, 3 } }, { 103, new[] { 0, 3, 6, 3 } },
            { 111, new[] { 0, 0, 2, 6 } }, { 112, new[] { 2, 0, 2, 6 } }, { 113, new[] { 4, 0, 2, 6 } },
            { 121, new[] { 0, 0, 6, 2 } }, { 122, new[] { 0, 2, 6, 2 } }, { 123, new[] { 0, 4, 6, 2 } },
            { 131, new[] { 0, 0, 3, 3 } }, { 132, new[] { 0, 3, 3, 3 } }, { 133, new[] { 3, 0, 3, 3 } }, { 134, new[] { 3, 3, 3, 3 } },
        };

        public MaskWindow(IntPtr ownerHandle)
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            IsHitTestVisible = false;
            Left = -32000;
            Top = -32000;
            Width = 1;
            Height = 1;
            Content = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x66, 0x80, 0x80, 0x80)),
                BorderBrush = Brushes.White,
                BorderThickness = new Thickness(2),
            };
            new WindowInteropHelper(this).Owner = ownerHandle;
        }

        /// <summary>Shows the mask over region frameIndex of monitor screenIndex (Screen.AllScreens order).</summary>
        public void SetWindowSize(uint screenIndex, uint frameIndex)
        {
            Dispatcher.Invoke(() =>
            {
                System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
                if (screenIndex >= screens.Length || !Regions.TryGetValue(frameIndex, out int[] r))
                {
                    return;
                }
                System.Drawing.Rectangle area = screens[screenIndex].WorkingArea;
                // Screen gives device pixels; the window is placed in WPF units.
                Matrix toDip = PresentationSource.FromVisual(this)?.CompositionTarget.TransformFromDevice ?? Matrix.Identity;
                Point topLeft = toDip.Transform(new Point(area.Left + area.Width * r[0] / 6, area.Top + area.Height * r[1] / 6));
                Vector size = toDip.Transform(new Vector(area.Width * r[2] / 6, area.Height * r[3] / 6));
                Left = topLeft.X;
                Top = topLeft.Y;
                Width = size.X;
                Height = size.Y;
                Visibility = Visibility.Visible;
            });
        }

        public void SetWindowHide()
        {
            Dispatcher.Invoke(() => Visibility = Visibility.Hidden);
        }
    }
}
