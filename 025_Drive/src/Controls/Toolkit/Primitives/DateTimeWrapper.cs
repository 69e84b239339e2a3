using System;

namespace Drive.Controls.Toolkit.Primitives
{
    /// <summary>
    /// The app's name for the phone toolkit's DateTimeWrapper.
    /// </summary>
    public class DateTimeWrapper : Microsoft.Phone.Controls.Primitives.DateTimeWrapper
    {
        public DateTimeWrapper(DateTime dateTime) : base(dateTime)
        {
        }
    }
}
