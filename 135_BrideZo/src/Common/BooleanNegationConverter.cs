/*
 * Inverts a boolean for bindings in both directions; any non-bool value, null included, converts
 * to true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BrideZo.Common {
    public sealed class BooleanNegationConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo) {
            // Example: true gives false, false gives true, null gives true.
            return !(value is bool) || !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo) {
            return !(value is bool) || !(bool) value;
        }
    }
}
