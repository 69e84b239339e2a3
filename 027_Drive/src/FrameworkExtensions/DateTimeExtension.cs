/*
 * Converts between Unix seconds and DateTime. One method adds the seconds to the UTC epoch, and
 * the other counts whole seconds from the epoch to the time in UTC, clamping earlier times to 0.
 */
using System;

namespace Drive.FrameworkExtensions
{
    public static class DateTimeExtension
    {
        public static DateTime UnixTimestampToDateTime(uint src)
        {
            // Multiplying by a long widens the value before the product, so even uint.MaxValue
            // seconds fits.
            var timeSpan = src * 10000000L;
            var unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var time = unixStart + new TimeSpan(timeSpan);

            return time;
        }

        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            var unixTime = new DateTime(1970, 01, 01);
            var converted = (dateTime.ToUniversalTime().Ticks - unixTime.Ticks) / 10000000L;
            if(converted < 0L)
                converted = 0L;
            
            return converted;
        }
    }
}
