/*
 * Converts between a bool and a WPF Visibility in both directions for data binding, with an
 * optional string parameter that inverts the mapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace lanmeVo.Common_Classes
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isVisible = false;
            // A boxed bool? that has a value arrives as a plain bool, so this branch catches it;
            // null or any non-bool input leaves isVisible false and ends as Collapsed.
            if (value is bool)
            {
                isVisible = (bool)value;
            }
            else if (value is bool?)
            {
                bool? nullable = (bool?)value;
                isVisible = nullable.GetValueOrDefault();
            }
            // The parameter must be a string that bool.Parse accepts, such as "True" or "False";
            // with value true and parameter "True" the flag flips and the result is Collapsed.
            if ((parameter != null) && bool.Parse((string)parameter))
            {
                isVisible = !isVisible;
            }
            if (isVisible)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both map back to false, so this does not undo Convert for
            // Hidden.
            bool result = (value is Visibility) && (((Visibility)value) == Visibility.Visible);
            // ToString lets a non-string parameter work when its text parses as a bool.
            if ((parameter != null) && bool.Parse(parameter.ToString()))
            {
                result = !result;
            }
            return result;
        }
    }

}
