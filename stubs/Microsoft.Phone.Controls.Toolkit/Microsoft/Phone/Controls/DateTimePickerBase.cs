// Replaces the phone toolkit's Microsoft.Phone.Controls.DateTimePickerBase: a date or time value shown as text; a new
// Value raises ValueChanged. The full-screen picking page is not shown: a value is picked by setting Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public abstract class DateTimePickerBase : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePickerBase), new PropertyMetadata(null, OnValueChanged));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(DateTimePickerBase), null);
        public static readonly DependencyProperty ValueStringFormatProperty = DependencyProperty.Register("ValueStringFormat", typeof(string), typeof(DateTimePickerBase), null);

        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;

        public DateTime? Value { get { return (DateTime?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public string ValueStringFormat { get { return (string)GetValue(ValueStringFormatProperty); } set { SetValue(ValueStringFormatProperty, value); } }

        /// <summary>The page opened to pick a value.</summary>
        public Uri PickerPageUri { get; set; }

        /// <summary>The value as shown: Value in ValueStringFormat (a {0:...} pattern), else in the default format.</summary>
        public string ValueString
        {
            get
            {
                if (!Value.HasValue)
                {
                    return string.Empty;
                }
                string format = ValueStringFormat ?? DefaultValueStringFormat;
                return string.Format(CultureInfo.CurrentCulture, format, Value.Value);
            }
        }

        internal abstract string DefaultValueStringFormat { get; }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimePickerBase picker = (DateTimePickerBase)d;
            EventHandler<DateTimeValueChangedEventArgs> handler = picker.ValueChanged;
            if (handler != null)
            {
                handler(picker, new DateTimeValueChangedEventArgs((DateTime?)e.OldValue, (DateTime?)e.NewValue));
            }
        }
    }
}
