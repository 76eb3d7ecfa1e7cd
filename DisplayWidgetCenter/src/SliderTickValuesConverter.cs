/*
 * WPF multi-value converter that produces slider tick positions. A non-empty DoubleCollection in
 * values[3] is returned as is. Otherwise ticks are built from values[0] (minimum), values[1]
 * (maximum) and values[2] (step). Conversion is one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DisplayWidgetCenter
{
    public class SliderTickValuesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            var existingTicks = (values.Length > 3) ? values[3] as DoubleCollection : null;
            if (existingTicks != null && existingTicks.Count > 0)
            {
                return existingTicks;
            }

            // Any missing or non-double value, such as a boxed int, counts as 0.
            var minimum = (values.Length > 0 && values[0] is double) ? (double)values[0] : 0;
            var maximum = (values.Length > 1 && values[1] is double) ? (double)values[1] : 0;
            var increaseValue = (values.Length > 2 && values[2] is double) ? (double)values[2] : 0;

            var resultRange = new List<double>();

            // An inverted range or a non-positive step yields an empty list, with no ticks.
            if (maximum < minimum || increaseValue <= 0)
            {
                return resultRange;
            }

            // This absorbs floating-point drift. Stepping 0.1 from 0 to 1 reaches about
            // 0.9999999999999999 after ten additions. That value is below 1 but not below 1 -
            // 0.00001, so no near-duplicate of the maximum is added.
            double tolerance = increaseValue / 10000;

            //Add until the number before maximum
            for (double i = minimum; i < maximum - tolerance; i += increaseValue)
            {
                resultRange.Add(i);
            }
            //Add this to force last loop become the same value as Maximum
            resultRange.Add(maximum);

            return resultRange;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
