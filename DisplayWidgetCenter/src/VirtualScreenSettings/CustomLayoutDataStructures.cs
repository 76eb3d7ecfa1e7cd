/*
 * Data shapes for two custom screen layouts, each a list of screens with a ratio and an X/Y
 * position plus one widget position, along with small geometry value types for rectangles and
 * center points.
 */
using System;
using System.Collections.Generic;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal sealed class CustomLayoutsConfig
    {
        public int Version { get; set; }

        public List<CustomLayoutScreenConfig> Custom1Mode { get; set; }

        public List<CustomLayoutScreenConfig> Custom2Mode { get; set; }

        public CustomLayoutWidgetConfig Custom1Widget { get; set; }

        public CustomLayoutWidgetConfig Custom2Widget { get; set; }
    }

    internal sealed class CustomLayoutScreenConfig
    {
        public string Ratio { get; set; }

        public double X { get; set; }

        public double Y { get; set; }
    }

    internal sealed class CustomLayoutWidgetConfig
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    /// <summary>
    /// A rectangle stored as its four edges; Width, Height and the center coordinates are computed
    /// on each read rather than stored.
    /// </summary>
    internal struct CustomLayoutRect
    {
        public CustomLayoutRect(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }

        public double Top { get; }

        public double Right { get; }

        public double Bottom { get; }

        public double Width => Right - Left;

        public double Height => Bottom - Top;

        public double CenterX => (Left + Right) / 2.0;

        public double CenterY => (Top + Bottom) / 2.0;

        /// <summary>
        /// Places the edges half the size away from the center on each side. Center (10, 5) with
        /// width 4 and height 2 gives Left 8, Top 4, Right 12, Bottom 6.
        /// </summary>
        public static CustomLayoutRect FromCenter(double centerX, double centerY, double width, double height)
        {
            return new CustomLayoutRect(
                centerX - width / 2.0,
                centerY - height / 2.0,
                centerX + width / 2.0,
                centerY + height / 2.0);
        }
    }

    internal struct CustomLayoutCenter
    {
        public CustomLayoutCenter(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
