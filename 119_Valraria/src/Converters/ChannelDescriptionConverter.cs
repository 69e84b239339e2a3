/*
 * Value converter that removes each pair of consecutive newlines from a string, scanning left to
 * right: "a\n\nb" becomes "ab", and "a\n\n\nb" becomes "a\nb". Converting back throws
 * NotSupportedException.
 */
namespace Valraria.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class ChannelDescriptionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pageDescription = value as string;
            return pageDescription.Replace("\n\n", string.Empty);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
