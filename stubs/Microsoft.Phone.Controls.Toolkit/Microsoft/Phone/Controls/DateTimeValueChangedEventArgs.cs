// Replaces the phone toolkit's Microsoft.Phone.Controls.DateTimeValueChangedEventArgs: a DatePicker's or TimePicker's old and new value.
using System;

namespace Microsoft.Phone.Controls
{
    public class DateTimeValueChangedEventArgs : EventArgs
    {
        public DateTimeValueChangedEventArgs(DateTime? oldDateTime, DateTime? newDateTime)
        {
            OldDateTime = oldDateTime;
            NewDateTime = newDateTime;
        }

        public DateTime? OldDateTime { get; private set; }
        public DateTime? NewDateTime { get; private set; }
    }
}
