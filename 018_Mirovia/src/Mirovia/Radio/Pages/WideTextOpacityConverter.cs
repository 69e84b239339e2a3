/*
 * Value converter that lays out the given string in a new TextBlock styled with StationTextStyle
 * and returns opacity 1.0 when the text is wider than 420, otherwise 0.0. ConvertBack maps Visible
 * to true and any other Visibility to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;

namespace Mirovia.Radio.Pages
{
    public class WideTextOpacityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // if value is too wide return 1 otherwise 0
            TextBlock tBlock = new TextBlock();
            tBlock.Style = Application.Current.Resources["StationTextStyle"] as Style;
            tBlock.Text = (string)value;
            return (tBlock.ActualWidth > 420.0) ? 1.0 : 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility vis = (Visibility)value;
            return vis == Visibility.Visible;
        }

    }
}
