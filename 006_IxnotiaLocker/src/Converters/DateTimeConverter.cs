using System;

namespace Ixnotia.Locker.Converters
{
    /// <summary>
    /// Converts any DateTime to a displayable format
    /// </summary>
    public static class DateTimeConverter
    {
        public static string RefineDateTime(DateTime dateTime)
        {
            dateTime = dateTime.ToLocalTime();
           
            // Today is checked first, so the 24-hour branch only ever applies to times from the
            // previous day within 24 hours of now.
            if (IsToday(dateTime))
                return dateTime.ToString("h:mm tt"); // time previous post was created
            else if (IsLast24Hours(dateTime))
                return dateTime.ToString("h:mm tt"); // exact time of day
            else if (IsYesterday(dateTime))
                return Strings.Yesterday; // 'yestarday'
            else if (IsThisWeek(dateTime))
                return dateTime.DayOfWeek.ToString();   // day of the week, eg. Monday
            else
                return dateTime.ToString("MMMM d, yyyy");   //Build a date with format month day, year
        }

        private static Boolean IsToday(DateTime fullDateTime)
        {
            return fullDateTime.DayOfYear == DateTime.Now.DayOfYear &&
                   fullDateTime.Year == DateTime.Now.Year;
        }

        private static Boolean IsLast24Hours(DateTime dateTime)
        {
            return DateTime.Now.Subtract(dateTime).TotalHours <= 24;
        }

        private static Boolean IsYesterday(DateTime fullDateTime)
        {
            return fullDateTime.Date == DateTime.Now.Date.AddDays(-1);
        }

        private static Boolean IsThisWeek(DateTime fullDateTime)
        {
            // Covers the previous six calendar days; a time exactly seven days ago shows a full
            // date.
            return fullDateTime.Date > DateTime.Now.Date.AddDays(-7);
        }

        public static DateTime ApiTimeStampToDateTime(Double apiTimeStamp)
        {
            // API timestamps are in milliseconds; dividing by 1000 gives seconds, e.g. 1500
            // becomes 1.5.
            var realTimeStamp = (Double)apiTimeStamp / 1000d;
            return UnixTimestampToDateTime(realTimeStamp);
        }

        public static DateTime UnixTimestampToDateTime(Double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The epoch value has unspecified Kind, so ToLocalTime treats it as UTC and shifts it
            // to the device time zone.
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            return dtDateTime;
        }
    }
}
