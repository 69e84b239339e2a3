/*
 * Turns a VideoQuality value into display text: "HD" for VideoQuality.Hd and an empty string for
 * any other value. The result is a string, not a Visibility. The input must be a boxed
 * VideoQuality or the cast throws, and ConvertBack throws NotSupportedException.
 */
namespace Valraria.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using global::Valraria.InfraStructure.Utilities.Enum;

    public class VideoQualityToVisilibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var quality = (VideoQuality)value;
            return VideoQuality.Hd == quality ? "HD" : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
