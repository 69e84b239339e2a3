/*
 * Turns a duration in seconds into a short value-and-unit pair for display. It chooses seconds,
 * minutes or hours by magnitude, and can round sub-minute times up to whole minutes.
 */
using System;
using Drive.Entities;
using Drive.Common.Assets.i18n;

namespace Drive.Utils
{
    public static class TimeHelper
    {
        /// <summary>
        /// Read once when the type initializes, so later changes to the resource culture are not
        /// reflected.
        /// </summary>
        public static string UNIT_SECOND = StringResources.wp7_drive_unit_second;
        public static string UNIT_MINUTE = StringResources.wp7_drive_unit_minute;
        public static string UNIT_HOUR = StringResources.wp7_drive_unit_hour;

        /// <summary>
        /// Value and unit are joined without a separator; for example, 5400 seconds gives "1:30"
        /// followed by the hour unit text.
        /// </summary>
        public static string GetReadableTimeString(double time, bool roundToMinute = true)
        {
            GenericMeasure measure = GetReadableMeasure(time, roundToMinute);
            return measure.Value + measure.Unit;
        }

        public static GenericMeasure GetReadableMeasure(double time, bool roundToMinute = true)
        {
            var result = new GenericMeasure();

            // Negative input shows a dash placeholder, and the unit follows the rounding mode.
            if (time < 0 && roundToMinute) // invalid data, could happen at the start of the navigation #14102
            {
                result.Value = " - ";
                result.Unit = UNIT_MINUTE;
            }
            else if (time < 0) // invalid data, could happen at the start of the navigation #14102
            {
                result.Value = " - ";
                result.Unit = UNIT_SECOND;
            }
            else if (time == 0 && roundToMinute)// below 1 minute
            {
                result.Value = 0.ToString();
                result.Unit = UNIT_MINUTE;
            }
            else if (time == 0) // below 1 minute
            {
                result.Value = 0.ToString();
                result.Unit = UNIT_SECOND;
            }
            else if (time < 60 && roundToMinute) // below 1 minute
            {
                // With rounding, any positive time under a minute is shown as 1 minute rather than
                // 0.
                result.Value = 1.ToString();
                result.Unit = UNIT_MINUTE;
            }
            else if (time < 60)// below 1 minute
            {
                // Without rounding the raw double is printed, so 12.5 shows as "12.5".
                result.Value = time.ToString();
                result.Unit = UNIT_SECOND;
            }
            else if (time < 3600)// between 1 and 60 minutes
            {
                // Math.Round uses banker's rounding: 90 s gives 2 min, and 150 s also gives 2 min.
                result.Value = Math.Round(time / 60d, 0).ToString();
                result.Unit = UNIT_MINUTE;
            }
            else if (time < 36000)// between 1 and 10 hours
            {
                // Holds the leftover whole minutes after the full hours; 3720 s gives 2, padded to
                // "1:02".
                double remSeconds = Math.Floor(time % 3600 / 60);
                result.Value = (Math.Floor(time / 3600)).ToString()
                + (remSeconds < 10 ? ":0" : ":") + remSeconds;
                result.Unit = UNIT_HOUR;
            }
            else// over 10 hours
            {
                // Shows whole hours only; 37800 s is 10.5 hours and rounds to even, giving 10.
                result.Value = Math.Round(time / 3600).ToString();
                result.Unit = UNIT_HOUR;
            }

            return result;
        }

    }
}
