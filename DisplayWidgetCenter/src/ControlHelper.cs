/*
 * Builds a WPF BitmapImage from an absolute path or URI string; a relative path makes the Uri
 * constructor throw UriFormatException.
 */
using Serilog;
using System;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter
{
    public class ControlHelper
    {
        public static BitmapImage GetImageSource(string imagePath)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(imagePath, UriKind.Absolute);
            bitmap.EndInit();

            return bitmap;
        }
    }
}
