/*
 * One-way WPF value converter that encodes a BitmapSource as a PNG file in the temp folder and
 * returns that file's path; other values yield null, and converting back throws.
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
			BitmapSource bitmapSource = value as BitmapSource;
			object result;
			if (bitmapSource != null)
			{
				// A new GUID name means every call writes a separate file, and nothing here
				// deletes it.
				string path = Path.Combine(Path.GetTempPath(), string.Format("{0}.png", Guid.NewGuid()));
				// The stream is closed before the path is returned, so the file is complete when a
				// consumer opens it.
				using (FileStream fileStream = new FileStream(path, FileMode.Create))
				{
					new PngBitmapEncoder
					{
						Frames = 
						{
							BitmapFrame.Create(bitmapSource)
						}
					}.Save(fileStream);
				}
				result = path;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
