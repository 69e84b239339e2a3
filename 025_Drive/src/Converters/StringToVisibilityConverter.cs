/*
 * Converts a string to Visibility for one-way bindings: null or empty gives Collapsed, and any
 * other string, even whitespace, gives Visible. A non-string value throws on the cast, and
 * converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Drive.Model;

namespace Drive.Converters
{
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Collapsed;

            var strValue = (string)value;
            if (!string.IsNullOrEmpty (strValue))
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
