/*
 * Formats the bound value with the converter parameter as the format string in the binding
 * culture. For example, "{0:N2}" with 3.14159 gives "3.14" in en-US. The parameter must be set,
 * and ConvertBack throws, so the converter only works one way.
 */
namespace velneNex.Umbrella.Views.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Format(culture, parameter.ToString(), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
