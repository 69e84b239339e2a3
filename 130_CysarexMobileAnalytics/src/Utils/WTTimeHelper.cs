using System;
using System.Linq;

namespace Cysarex.Mobile.Analytics.Utils
{
    public static class WTTimeHelper
    {
        private static Object UIDpadlock = new object();
        /// <summary>
        /// volatile does not make ++ atomic. The lock in GetUniqueTimeBasedName does that.
        /// </summary>
        private static volatile int runtimeUIDcounter = 0;

        //---------------------------------------------------
        // Convert milliSeconds toseconds
        internal static Int64 MilliSecondsToSeconds(Int64 milliSeconds)
        {
            // Integer division truncates toward zero, so 1999 gives 1 and -1999 gives -1.
            return milliSeconds / 1000;
        }
        //---------------------------------------------------
        // Convert seconds to milliSeconds
        internal static Int64 SecondsToMilliSecondsAsLong(Int64 seconds)
        {
            return seconds * 1000;
        }
        //---------------------------------------------------
        // Convert seconds to milliSeconds
        internal static int SecondsToMilliSecondsAsInt(int seconds)
        {
            // The int result holds only up to 2147483 seconds, about 24.8 days.
            return seconds * 1000;
        }


        //------------------------------------------
        // get number of seconds since 1/1/1970
        // returns int64
        internal static Int64 GetSecondsSince1970()
        {
            return MilliSecondsToSeconds(GetMillisecondsSince1970());

        }

        //----------------------------------------
        // get number of milliseconds since 1/1/1970
        // return int64
        internal static Int64 GetMillisecondsSince1970()
        {
            // The subtraction ignores DateTime.Kind, so this is UTC milliseconds since the epoch.
            TimeSpan TS = DateTime.UtcNow - new DateTime(1970, 1, 1);
            Int64 MS_Since_Epoch = TS.Ticks / System.TimeSpan.TicksPerMillisecond;
            return MS_Since_Epoch;
        }

        //----------------------------------------
        // get number day of year from epoch
        internal static int DayOfTheYearFromEpochMilliSeconds(Int64 TimeInMilliSeconds, int timezone = -9999)
        {
            DateTime currentDate = DateTimeFromEpochMilliSeconds(TimeInMilliSeconds);
            // Only offsets from -12 to 12 are applied. The default of -9999 leaves the day in UTC.
            if (timezone <= 12 && timezone >= -12)
            {
                currentDate = currentDate.AddHours(timezone);
            }
            System.Int32 tmpVal = currentDate.DayOfYear;
            return tmpVal;
        }

        //----------------------------------------
        // get day of year in specified timezone by int value i.e. -8(for PST) or 5(for IST)
        internal static int DayOfTheYearByTz(int timezone = -9999)
        {
            // -9999 and any offset outside -12 to 12 both fall back to the device's local zone.
            if (timezone == -9999)
            {
                return DayOfTheYearByTz(TimeZoneInfo.Local);
            }
            if (timezone <= 12 && timezone >= -12)
            {
                DateTime currentDate = DateTime.UtcNow;
                return currentDate.AddHours(timezone).DayOfYear;
            }
            return DayOfTheYearByTz(TimeZoneInfo.Local);
        }

        //------------------------------------------
        // get day of year in specified timezone TimeZoneInfo
        internal static int DayOfTheYearByTz(TimeZoneInfo timezone)
        {
            return TimeZoneInfo.ConvertTime(DateTime.UtcNow,timezone).DayOfYear;
        }

        //------------------------------------------
        // get DateTime from epoch time in milliseconds
        internal static DateTime Local_DateTimeFromEpochMilliSeconds(Int64 TimeInMilliSeconds)
        {
            // Whole seconds only, so the milliseconds are dropped. ToLocalTime treats the
            // Unspecified kind as UTC.
            return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(TimeInMilliSeconds / 1000).ToLocalTime();
        }

        //------------------------------------------
        // get DateTime from epoch time in milliseconds
        internal static DateTime DateTimeFromEpochMilliSeconds(Int64 TimeInMilliSeconds)
        {
             // The result has the Unspecified kind but holds UTC time, with the milliseconds
             // dropped.
             return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(TimeInMilliSeconds / 1000);
        }

        //------------------------------------------
        // get Local UTC offset
        internal static Int32 GetLocalUtcOffset()
        {
            // We're assuming the offset between the local and universal time of the computer will not change.
            DateTime localTime = DateTime.UtcNow;
            System.TimeZoneInfo zone = System.TimeZoneInfo.Local;
            // .Hours drops minutes, so +5:30 returns 5 and -3:30 returns -3.
            return zone.GetUtcOffset(localTime).Hours;
        }

        //--------------------------------------------
        // return unique name based on time + static counter
        // Warning:  Cannot be used as Public UIDs, these ids are only good for this runtime instance for 
        // for this particular device.
        internal static String GetUniqueTimeBasedName()
        {
            lock (UIDpadlock)
            {
                // Local time in milliseconds (ticks / 10000) plus a seven-digit counter; counter
                // 42 prints "0000042". The counter restarts with each process and grows past seven
                // digits after 9999999.
                return GetTicks() / 10000 + "." + string.Format("{0:0000000}",runtimeUIDcounter++ );
            }
        }

        //--------------------------------------------
        // return the local hi-res tick
        internal static Int64 GetTicks()
        {
            return DateTime.Now.Ticks;
        }

        internal static long MinutesToMilliSecondsAsLong(int p)
        {
            // 5 minutes gives 300000. p * 60 is computed as an int before widening.
            return (SecondsToMilliSecondsAsLong(p * 60));

        }
    }
}
