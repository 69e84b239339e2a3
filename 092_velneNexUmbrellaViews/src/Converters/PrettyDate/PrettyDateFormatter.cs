/*
 * Turns an elapsed TimeSpan into localized text for a culture using one unit. Two days or more
 * gives whole days, otherwise whole hours, otherwise whole minutes, and anything under a minute
 * gives a "now" text. Format picks the unit and truncates it, FormatString builds the text inside
 * a culture scope, and GetPart picks the singular or plural resource for each unit.
 */
namespace velneNex.Umbrella.Views.Converters.PrettyDate
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Presentation.Phone.Converters.PrettyDate;

    public class PrettyDateFormatter : IPrettyDateFormatter
    {
        private const string separator = " ";

        public string Format(TimeSpan elapsed, CultureInfo culture, PrettyDateMode mode = PrettyDateMode.Past)
        {
            // Anything under one second, negative spans included, is treated as zero and so ends
            // up as the "now" text.
            if (elapsed.TotalSeconds < 1)
            {
                elapsed = TimeSpan.Zero;
            }

            // The int casts truncate: 2.9 days gives 2 days, while 1.5 days fails this test and is
            // reported as 36 hours by the next branch.
            if (elapsed.TotalDays >= 2)
            {
                return FormatString(mode, culture, days: (int)elapsed.TotalDays);
            }

            if (elapsed.TotalHours >= 1)
            {
                return FormatString(mode, culture: culture, hours: (int)elapsed.TotalHours);
            }

            if (elapsed.TotalMinutes >= 1)
            {
                return FormatString(mode, culture: culture, minutes: (int)elapsed.TotalMinutes);
            }

            // Spans from one second up to a minute pass no unit to FormatString, so both remaining
            // returns give the same "now" text.
            if (elapsed.TotalSeconds >= 5)
            {
                return FormatString(mode, culture: culture);
            }

            return FormatString(mode, culture: culture);
        }

        /// <summary>
        /// Only units that are non-null and non-zero become parts. With every unit null, the result
        /// is the "now" resource, returned without the mode wrapping.
        /// </summary>
        private static string FormatString(PrettyDateMode mode, CultureInfo culture, int? years = null, int? weeks = null, int? days = null, int? hours = null, int? minutes = null, int? seconds = null)
        {
            // Resource strings are read inside a CultureContext for the given culture, which is
            // disposed when the block ends.
            using (new Umbrella.Localisation.CultureContext(culture))
            {
                string timeFormat;

                if (!years.HasValue && !weeks.HasValue && !days.HasValue && !hours.HasValue && !minutes.HasValue && !seconds.HasValue)
                {
                    timeFormat = Umbrella.Views.Resources.PrettyDateFormatterStrings.Now;
                }
                else
                {
                    var parts = new List<string>();

                    if (years != null && years != 0)
                        parts.Add(GetPart(culture, years.Value, Umbrella.Views.Resources.PrettyDateFormatterStrings.YearFormatString, Umbrella.Views.Resources.PrettyDateFormatterStrings.YearsFormatString));
                    if (weeks != null && weeks != 0)
                        parts.Add(GetPart(culture, weeks.Value, Umbrella.Views.Resources.PrettyDateFormatterStrings.WeekFormatString, Umbrella.Views.Resources.PrettyDateFormatterStrings.WeeksFormatString));
                    if (days != null && days != 0)
                        parts.Add(GetPart(culture, days.Value, Umbrella.Views.Resources.PrettyDateFormatterStrings.DayFormatString, Umbrella.Views.Resources.PrettyDateFormatterStrings.DaysFormatString));
                    if (hours != null && hours != 0)
                        parts.Add(GetPart(culture, hours.Value, Umbrella.Views.Resources.PrettyDateFormatterStrings.HourFormatString, Umbrella.Views.Resources.PrettyDateFormatterStrings.HoursFormatString));
                    if (minutes != null && minutes != 0)
                        parts.Add(GetPart(culture, minutes.Value, Umbrella.Views.Resources.PrettyDateFormatterStrings.MinuteFormatString, Umbrella.Views.Resources.PrettyDateFormatterStrings.MinutesFormatString));
                    if (seconds != null && seconds != 0)
                        parts.Add(GetPart(culture, seconds.Value, Umbrella.Views.Resources.PrettyDateFormatterStrings.SecondFormatString, Umbrella.Views.Resources.PrettyDateFormatterStrings.SecondsFormatString));

                    // Parts join in a fixed order from years to seconds with single spaces, so two
                    // units would read like "2 days 3 hours".
                    var value = string.Join(" ", parts.ToArray());

                    // Neutral keeps the joined units bare, while Past places them into the
                    // CompleteDateFormat resource as its {0} argument.
                    switch (mode)
                    {
                        case PrettyDateMode.Neutral:
                            timeFormat = value;
                            break;
                        case PrettyDateMode.Past:
                            timeFormat = string.Format(culture, Umbrella.Views.Resources.PrettyDateFormatterStrings.CompleteDateFormat, value);
                            break;
                        // Any other mode throws, but only when at least one unit is present.
                        default:
                            throw new ArgumentException("Invalid mode", "mode");
                    }
                }

                return timeFormat;
            }
        }

        /// <summary>
        /// Values above 1 take the plural format, and 1, 0 and negatives take the singular. For
        /// example, 3 fills {0} of the plural resource with 3.
        /// </summary>
        private static string GetPart(CultureInfo culture, int value, string singular, string plural)
        {
            return string.Format(culture, value > 1 ? plural : singular, value);
        }
    }
}
