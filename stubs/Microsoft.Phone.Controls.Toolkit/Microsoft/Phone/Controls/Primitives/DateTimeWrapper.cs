// Replaces the phone toolkit's Microsoft.Phone.Controls.Primitives.DateTimeWrapper: a date and time with the parts the pickers show.
using System;
using System.Globalization;

namespace Microsoft.Phone.Controls.Primitives
{
    public class DateTimeWrapper
    {
        public DateTimeWrapper(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; private set; }

        public string HourNumber { get { return DateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H") ? "%H" : "%h", CultureInfo.CurrentCulture); } }

        public string MinuteNumber { get { return DateTime.ToString("mm", CultureInfo.CurrentCulture); } }

        /// <summary>The AM or PM designator of the current culture ("" where it has none).</summary>
        public string AmPmString { get { return DateTime.ToString("tt", CultureInfo.CurrentCulture); } }
    }
}
