using System;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The clock.
    /// </summary>
    public class DateTimeService : IDateTimeService
    {
        public DateTime Now { get { return DateTime.Now; } }
    }
}
