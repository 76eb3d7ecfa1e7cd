/*
 * Builds a BitmapImage from an absolute path or URI string. A relative path makes the Uri
 * constructor throw.
 */
using System;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter;
public class ControlHelper
{
    public static BitmapImage GetImageSource(string imagePath)
    {
        BitmapImage image = new BitmapImage();
        image.BeginInit();
        image.UriSource = new Uri(imagePath, UriKind.Absolute);
        image.EndInit();
        return image;
    }
}
