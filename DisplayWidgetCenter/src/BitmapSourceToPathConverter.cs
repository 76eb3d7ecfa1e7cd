/*
 * Turns a WPF BitmapSource, passed through a binding value converter, into the path of a new PNG
 * file in the temp folder; any other value gives null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter
{
    public class BitmapSourceToPathConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is BitmapSource bitmapSource)
            {

                var tempDirectory = Path.GetTempPath();
                // A new GUID on each call gives every conversion its own file name.
                var temporaryPngPath = Path.Combine(tempDirectory, $"{Guid.NewGuid()}.png");

                // The using block closes the stream before the path is returned, so the PNG is
                // fully written when read.
                using (var fileStream = new FileStream(temporaryPngPath, FileMode.Create))
                {
                    var pngBitmapEncoder = new PngBitmapEncoder()
                    {
                        Frames = {
                        BitmapFrame.Create(bitmapSource)
                    }
                    };

                    pngBitmapEncoder.Save(fileStream);
                }

                return temporaryPngPath;

            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
