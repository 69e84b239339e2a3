/*
 * Inverts a boolean in both binding directions. Null counts as false, so it yields true, and other
 * values pass through Convert.ToBoolean, so the string "False" yields true.
 */
namespace velneNex.Umbrella.Views.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class ReverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var b = (value != null && System.Convert.ToBoolean(value));
            return (!b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var b = (value != null && System.Convert.ToBoolean(value));
            return (!b);
        }
    }
}
