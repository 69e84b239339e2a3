/*
 * Flips the sign of a bound double in both directions, so a round trip restores the value; null
 * becomes 0 and any non-double value fails the unboxing cast.
 */
using System;
using System.Windows.Data;

namespace Drive.Converters
{
    public class NegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? -(double)value : (double)0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? -(double)value : (double)0;
        }
    }
}
