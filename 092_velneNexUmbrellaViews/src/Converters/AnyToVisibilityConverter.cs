using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace velneNex.Umbrella.Views.Converters
{
    /// <summary>
    /// Visible when the value holds anything: not null, not an empty string or collection, not
    /// false and not zero; Collapsed otherwise.
    /// </summary>
    public class AnyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Any(value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static bool Any(object value)
        {
            if (value == null) return false;
            if (value is string) return ((string)value).Length > 0;
            if (value is bool) return (bool)value;
            if (value is IEnumerable) return ((IEnumerable)value).GetEnumerator().MoveNext();
            if (value is IConvertible) return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            return true;
        }
    }
}
