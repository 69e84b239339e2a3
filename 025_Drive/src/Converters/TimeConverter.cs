/*
 * One-way binding converter that formats a double through TimeHelper.GetReadableTimeString with
 * its flag set to true; ConvertBack throws.
 */
using System;
using System.Windows.Data;
using Drive.Utils;

namespace Drive.Converters
{
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires a boxed double, so null or a boxed int throws here.
            return TimeHelper.GetReadableTimeString((double)value, true);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
