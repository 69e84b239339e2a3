using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Media;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control CommuteTimePicker as its callers see it.
    /// </summary>
    public interface ICommuteTimePicker
    {
        string ShownValue { get; set; }
        ImageSource ImageSource { get; set; }
            event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;
        Uri PickerPageUri { set; }
    }
}
