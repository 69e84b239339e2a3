/*
 * Value converter that also says how long until its output should be recomputed.
 */
using System;
using System.Windows.Data;

namespace velneNex.Umbrella.Views.Converters
{
    public interface IAutoRefreshConverter : IValueConverter
    {
        TimeSpan GetNextUpdateInterval(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}
