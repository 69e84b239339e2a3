using System;
using System.Globalization;
using Drive.Entities;

namespace Drive.Utils
{
    /// <summary>
    /// A time of day as the commute pages show it: "7:30" and "AM" on 12-hour phones, "07:30" and "" else.
    /// </summary>
    public static class TimeFormatter
    {
        public static GenericMeasure GetReadableTimeMeasure(DateTime? time)
        {
            if (!time.HasValue)
                return new GenericMeasure { Value = "", Unit = "" };
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            bool twelveHours = !format.ShortTimePattern.Contains("H");
            return new GenericMeasure
            {
                Value = time.Value.ToString(twelveHours ? "h:mm" : "HH:mm", CultureInfo.CurrentCulture),
                Unit = twelveHours ? time.Value.ToString("tt", CultureInfo.CurrentCulture) : ""
            };
        }
    }
}
