/*
 * Turns a date string into a short localized relative-time label. It picks one of four resource
 * format strings by the minutes elapsed up to the current UTC time.
 */
using System;
using System.Text;
using Telnezo.Common.ServicesDefinition.Resources;
using System.Globalization;

namespace Telnezo.Common.Converters
{
    public class DateTimeToRelativeTimeConverter
    {
        /// <summary>
        /// Thresholds are in minutes: an hour is 60 and a day is 1440.
        /// </summary>
        private const double MINUTE = 1;
        private const double HOUR = 60;
        private const double DAY = 1440;

        public static string ConvertToRelativeTime(string date, IResourcesService resourceService)
        {
            StringBuilder description = new StringBuilder();

            DateTime dt = DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
            DateTime dtNow = DateTime.Now.ToUniversalTime();

            // A date later than now gives a negative difference, which falls into the just-now
            // case.
            double diffMinutes = dtNow.Subtract(dt).TotalMinutes;

            if (diffMinutes < MINUTE)
            {
                description.AppendFormat(resourceService.GetResourceKeyContent("RelativeTimeJustNow"));
            }
            else if (diffMinutes < HOUR)
            {
                description.AppendFormat(resourceService.GetResourceKeyContent("RelativeTimeMinutesAgo"), (int)diffMinutes);
            }
            else if (diffMinutes < DAY)
            {
                // Hours are truncated: 150 minutes gives 150 / 60 = 2.5, which is shown as 2.
                description.AppendFormat(resourceService.GetResourceKeyContent("RelativeTimeHoursAgo"), (int)(diffMinutes / HOUR));
            }
            else
            {
                // From one day on, the label shows the day number and the current culture's
                // abbreviated month name, lowercased with any trailing dot removed.
                description.AppendFormat(resourceService.GetResourceKeyContent("RelativeTimeDate"), dt.Day, 
                    DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(dt.Month).ToLowerInvariant().TrimEnd('.'));
            }

            return description.ToString();
        }
    }
}
