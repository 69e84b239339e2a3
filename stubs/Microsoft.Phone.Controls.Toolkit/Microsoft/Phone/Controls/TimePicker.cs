// Replaces the phone toolkit's Microsoft.Phone.Controls.TimePicker: a time value, the current time to start with.
using System;

namespace Microsoft.Phone.Controls
{
    public class TimePicker : DateTimePickerBase
    {
        public TimePicker()
        {
            Value = DateTime.Now;
        }

        internal override string DefaultValueStringFormat { get { return "{0:t}"; } }
    }
}
