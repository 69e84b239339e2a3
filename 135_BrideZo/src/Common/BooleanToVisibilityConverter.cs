/*
 * Maps true to Visible and every other value, null or non-bool included, to Collapsed. Converting
 * back yields true only for Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BrideZo.Common
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return value is bool && (bool) value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // Collapsed, or any value that is not a Visibility, converts back to false.
            return (value is Visibility
                    && (Visibility) value == Visibility.Visible);
        }
    }
}
