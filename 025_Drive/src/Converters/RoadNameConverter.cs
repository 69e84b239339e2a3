/*
 * One-way binding converter that passes the bound value to RoadNameHelper.ConvertRoadName for
 * display; ConvertBack throws, so it suits only one-way bindings.
 */
using System;
using System.Windows.Data;
using Drive.Utils;

namespace Drive.Converters
{
    public class RoadNameConverter : IValueConverter
    {
        public object Convert(object value,
                               Type targetType,
                               object parameter,
                               System.Globalization.CultureInfo culture)
        {
            // The as-cast hands null to the helper for any value that is not a string.
            return RoadNameHelper.ConvertRoadName(value as string);
        }

        public object ConvertBack(object value,
                Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Drive.Converters.RoadNameConverter.ConvertBack");
        }
    }
}
