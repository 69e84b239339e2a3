using System;
using System.Collections.Generic;

namespace Nokia.NoA.ContactStore.NAC
{
    /// <summary>
    /// A static class to calculate the time between two given time points.
    /// </summary>
    static class TimeDifferenceCalculator
    {
        internal enum ApiType
        {
            LaunchApp
        }

        /// <summary>
        /// Not synchronized; callers on different threads share this dictionary.
        /// </summary>
        private static Dictionary<ApiType, DateTime> _timeList = new Dictionary<ApiType, DateTime>();

        /// <summary>
        /// A method to register the start time.
        /// </summary>
        /// <param name="apiType">Type of the current API.</param>
        internal static void SetStartTime(ApiType apiType)
        {
            if (_timeList.ContainsKey(apiType))
            {
                // A second call for the same type overwrites the earlier start, so only the latest
                // start is measured.
                _timeList[apiType] = DateTime.UtcNow;
            }
            else
            {
                _timeList.Add(apiType, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// A method to calculate the time difference.
        /// </summary>
        /// <param name="apiType">Type of the current API.</param>
        /// <returns>Time difference in milliseconds.</returns>
        internal static string GetTimeDifference(ApiType apiType)
        {

            if (_timeList.ContainsKey(apiType))
            {
                // Math.Round uses banker's rounding by default, so 2.5 ms becomes "2" and 3.5 ms
                // becomes "4". ToString uses the current culture.
                return Math.Round((DateTime.UtcNow - _timeList[apiType]).TotalMilliseconds).ToString();
            }
            else
            {
                // Returned when no start time was recorded, so a reading with no start looks like
                // a zero-length operation.
                return "0";
            }
            
        }
    }
}
