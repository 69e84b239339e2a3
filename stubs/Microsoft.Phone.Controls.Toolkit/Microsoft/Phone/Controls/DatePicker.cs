// Replaces the phone toolkit's Microsoft.Phone.Controls.DatePicker: a date value, today's date to start with.
using System;

namespace Microsoft.Phone.Controls
{
    public class DatePicker : DateTimePickerBase
    {
        public DatePicker()
        {
            Value = DateTime.Now.Date;
        }

        internal override string DefaultValueStringFormat { get { return "{0:d}"; } }
    }
}
