/*
 * Answers whether a one-hour daylight-saving shift applies to a date, and the standard hour offset
 * from UTC for a few US zone names. A single lazily created instance holds a fixed table of
 * daylight-saving start and end days, one entry per year, filled once by the private constructor.
 * A caller would add BaseUtcOffset to getDayLigtSavingOffset to get the hour offset for a date in
 * one of the named zones. Years missing from the table and unknown zone names both yield zero.
 */
using System;
using System.Collections.Generic;

namespace LLDataManager
{
        /// <summary>
        /// One table row: the month and day where the daylight-saving period starts and ends within
        /// the given year.
        /// </summary>
        public class TDSTContainer
        {
            public int year;
            public int startMonth;
            public int startDay;
            public int endMonth;
            public int endDay;
        }

    public class TZDayLightSavingManager
    {
        /// <summary>
        /// Marked volatile so the unlocked null check in Instance sees a fully built object once
        /// another thread has assigned it.
        /// </summary>
        private static volatile TZDayLightSavingManager instance;
        private static object syncRoot = new Object();

        List<TDSTContainer> dstInfoContainer;

        private TZDayLightSavingManager()
        {
            dstInfoContainer = new List<TDSTContainer>();
            CreateDSTInfoContainer();
        }

        public static TZDayLightSavingManager Instance
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock on every read,
                // and the inner check stops two threads that both saw null from each building an
                // instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new TZDayLightSavingManager();
                    }
                }

                return instance;
            }
        }

        // 0 No Day Light Saving Offset    
        // 1 Day Light Saving offset 1hr
        public int DayLightSavingoffset(DateTime dateTime)
        {
            // Compares month and day only; the hour of the switch is not considered. For 2014 the
            // row runs from month 3 day 9 to month 11 day 2, so day 8 of month 3 gives 0, day 9
            // gives 1, day 2 of month 11 gives 1, and day 3 of month 11 gives 0.
            var elem = GetDSTInfoForYear(dateTime.Year);

            if (elem != null && dateTime.Month >= elem.startMonth && dateTime.Month <= elem.endMonth) // If Month > the day after starting and day before end day month then it will definitely have hr offset
            {
                // Only the start and end months need a day check; any month strictly between them
                // falls through to return 1.
                if (
                    (dateTime.Month == elem.startMonth && dateTime.Day < elem.startDay) ||
                    (dateTime.Month == elem.endMonth && dateTime.Day > elem.endDay)
                   )
                    return 0;

                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Linear search over the table, returning the first row for the year, or null when the
        /// year has no row, which DayLightSavingoffset then treats as no shift.
        /// </summary>
        public TDSTContainer GetDSTInfoForYear(int year)
        {
            foreach (var yrsElem in dstInfoContainer)
            {
                if (yrsElem.year == year)
                {
                    return yrsElem;
                }
            }
            return null;
        }

        /// <summary>
        /// Four rows, for 2013 through 2016; any date outside those years gets no daylight-saving
        /// shift from this class.
        /// </summary>
        private void CreateDSTInfoContainer()
        {
            var elem = new TDSTContainer();
            elem.year = 2013;
            elem.startDay = 10;
            elem.startMonth = 3; // March
            elem.endDay = 3;
            elem.endMonth = 11; // November
            dstInfoContainer.Add(elem);

            elem = new TDSTContainer();
            elem.year = 2014;
            elem.startDay = 9;
            elem.startMonth = 3; // March
            elem.endDay = 2;
            elem.endMonth = 11; // November
            dstInfoContainer.Add(elem);

            elem = new TDSTContainer();
            elem.year = 2015;
            elem.startDay = 8;
            elem.startMonth = 3; // March
            elem.endDay = 1;
            elem.endMonth = 11; // November
            dstInfoContainer.Add(elem);

            elem = new TDSTContainer();
            elem.year = 2016;
            elem.startDay = 13;
            elem.startMonth = 3; // March
            elem.endDay = 6;
            elem.endMonth = 11; // November
            dstInfoContainer.Add(elem);

        }


        // 0 No Day Light Saving Offset    
        // 1 Day Light Saving offset 1hr  
        public int getDayLigtSavingOffset(DateTime dateTime, String timezone)
        {
            // Only the four continental zone names consult the table; every other name, US/Hawaii
            // included, gets 0.
            switch (timezone)
            {
                case "US/Eastern":
                case "US/Central":
                case "US/Mountain":
                case "US/Pacific":
                    return DayLightSavingoffset(dateTime);

                default:
                    return 0;
            }

        }

        /// <summary>
        /// Standard offsets in whole hours; for example US/Central with a date inside the 2014
        /// period gives -6 plus 1, which is -5. Unknown names give 0.
        /// </summary>
        public static int BaseUtcOffset(String timeZone)
        {
            switch (timeZone)
            {
                case "US/Eastern":
                    return -5;

                case "US/Central":
                    return -6;

                case "US/Mountain":
                    return -7;

                case "US/Pacific":
                    return -8;

                case "US/Hawaii":
                    return -10;

                default:
                    return 0;
            }

        }
    }
}
