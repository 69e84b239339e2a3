namespace Nokia.Beamer.NextGeneration.ViewModels
{
    using System;
    using System.Windows.Data;

    public class RadioButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Checked when the bound value's text equals the ConverterParameter text, e.g. an enum
            // value matches a radio button whose parameter is its name.
            return value.ToString() == parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When a radio button becomes checked, the button's parameter becomes
            // the new value; the binding must accept the parameter's type.
            return (value is bool && (bool)value) ? parameter : System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
