/*
 * Turns a bound string into a BitmapImage for one-way WPF bindings, reading the string as a
 * relative URI. A null value throws ArgumentNullException and a non-string value throws
 * ArgumentException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;


namespace LLDataManager
{
    public class HistoryImageConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }

            if (!typeof(String).Equals(value.GetType()))
            {
                throw new ArgumentException("Value must be of type String.", "value");
            }

            String strt = (String)value;
            // UriKind.Relative makes the Uri constructor throw UriFormatException for a string
            // that is an absolute URI, so only relative paths such as image resource paths work
            // here.
            BitmapImage ret = new BitmapImage(new System.Uri(strt, UriKind.Relative));

            return ret;
        }

        // ConvertBack is not implemented for a OneWay binding.
        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

}
