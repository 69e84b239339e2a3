/*
 * One-way XAML value converters that turn bound strings, ints, doubles and bools into brushes,
 * visibility values or distance text. Every ConvertBack throws NotImplementedException, so these
 * converters only work on one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SelreNo
{
    /// <summary>
    /// Returns a blue brush when the bound string equals "Current Location", ignoring case, and a
    /// black brush for any other string.
    /// </summary>
    public class CurrentLocationColorConverter : IValueConverter
    {
        private Color m_CurrentLocationColor = Color.FromArgb(255, 0, 0, 255);
        private Color m_NormalColor = Color.FromArgb(255, 0, 0, 0);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value as string).Equals("Current Location", StringComparison.OrdinalIgnoreCase))
            {
                return new SolidColorBrush(m_CurrentLocationColor);
            }
            else
            {
                return new SolidColorBrush(m_NormalColor);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows the icon for any non-empty string and collapses it for "".
    /// </summary>
    public class IconVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value as string).Length > 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Unboxes the bound value as an int: 0 or above shows the element, and -1 collapses it.
    /// </summary>
    public class SubCategoryVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)value >= 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A positive distance uses default double formatting plus " mi", so 2.5 gives "2.5 mi"; zero
    /// or a negative value gives empty text. The culture argument is not passed to String.Format.
    /// </summary>
    public class DistanceTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((double)value > 0.0)
            {
                return String.Format("{0} mi", value);
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Inverts the bool: true collapses the element and false shows it.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns a blue brush for true and a white brush for false.
    /// </summary>
    public class NameColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return new SolidColorBrush(Color.FromArgb(255, 0, 0, 255));
            }
            else
            {
                return new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
