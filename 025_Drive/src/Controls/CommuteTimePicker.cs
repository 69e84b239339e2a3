/*
 * Extends the phone toolkit's time picker with two extra dependency properties, a display string
 * and an image, for its template to show. The constructor points the picker at the toolkit's own
 * picker page. The interface members forward the value-change event and the page URI to the base
 * picker.
 */
namespace Drive.Controls
{
    using Drive.Controls.Interfaces;
    using Microsoft.Phone.Controls;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class CommuteTimePicker : TimePicker, ICommuteTimePicker
    {
        public static readonly DependencyProperty ShownValueProperty;
        public static readonly DependencyProperty ImageSourceProperty;

        static CommuteTimePicker()
        {
            Type forType = typeof(CommuteTimePicker);
            ShownValueProperty = DependencyProperty.Register("ShownValue", typeof(string), forType, null);
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), forType, null);
        }
        
        /// <summary>
        /// Forwards subscriptions to the base picker's ValueChanged, so interface callers receive
        /// the same notifications as direct ones.
        /// </summary>
        event EventHandler<DateTimeValueChangedEventArgs> ICommuteTimePicker.ValueChanged
        {
            add
            {
                base.ValueChanged += value;
            }
            remove
            {
                base.ValueChanged -= value;
            }
        }
        
        /// <summary>
        /// Write-only through the interface; it overrides the default page set in the constructor.
        /// </summary>
        Uri ICommuteTimePicker.PickerPageUri
        {
            set
            {
                base.PickerPageUri = value;
            }
        }
        
        public string ShownValue
        {
            get
            {
                return (string)base.GetValue(ShownValueProperty);
            }
            set
            {
                base.SetValue(ShownValueProperty, value);
            }
        }
        
        public ImageSource ImageSource
        {
            get
            {
                // Uses as rather than a cast, so any stored value that is not an ImageSource reads
                // back as null.
                return (base.GetValue(ImageSourceProperty) as ImageSource);
            }
            set
            {
                base.SetValue(ImageSourceProperty, value);
            }
        }
        
        public CommuteTimePicker()
        {
            base.PickerPageUri = new Uri("/Microsoft.Phone.Controls.Toolkit;component/DateTimePickers/TimePickerPage.xaml", UriKind.Relative);
        }
    }
}
