/*
 * Formats a bound DateTime for display through Util.GetHistoryLocateTime in a one-way WPF binding.
 * A null value throws ArgumentNullException, and any value whose runtime type is not exactly
 * DateTime throws ArgumentException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CyvoTro;


namespace LLDataManager
{
    public class DateRecordedConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }

            // The runtime type must be exactly DateTime, and other values are rejected before the
            // unboxing cast below could fail.
            if (!typeof(DateTime).Equals(value.GetType()))
            {
                throw new ArgumentException("Value must be of type String.", "value");
            }

            DateTime date = (DateTime)value;

            return Util.GetHistoryLocateTime(date, true);
        }

        // ConvertBack is not implemented for a OneWay binding.
        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

}
