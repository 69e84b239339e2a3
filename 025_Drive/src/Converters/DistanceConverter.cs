using System;
using System.Globalization;
using System.Windows.Data;
using Drive.Utils;

namespace Drive.Converters
{
    /// <summary>
    /// Shows a distance in metres in the user's units ("350 m", "1.2 km").
    /// </summary>
    public class DistanceConverter : IValueConverter
    {
        public static string ConvertDistance(double meters)
        {
            return DistanceHelper.GetReadableDistance(meters, ApplicationContext.Services.AppSettings.Unit);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double ? ConvertDistance((double)value) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
