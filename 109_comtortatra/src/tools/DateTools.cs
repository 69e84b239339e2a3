/*
 * Static helpers that convert between DateTime values, tick counts and two compact text forms:
 * ddMMyyyy and the 16-character yyyyMMddTHHmmssZ. dateToUTC writes the second form and UTCToDate
 * reads it back, and onlyDay chains the two to move a tick value to noon UTC of its day. The
 * relative helpers treat differences as milliseconds, while toTimeInMillis and onlyDay return
 * DateTime ticks of 100 nanoseconds.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace com.tortatra.tools
{
    public class DateTools
    {
        /// <summary>
        /// Field identifiers; dateToUTC uses MONTH, DAY_OF_MONTH, HOUR_OF_DAY, MINUTE and SECOND as
        /// case labels, so these must stay distinct constants.
        /// </summary>
        public const int YEAR = 1;
        public const int MONTH = 2;
        public const int DAY_OF_YEAR = 4;

        /// <summary>
        /// Werte <tt>DATE</tt> und <tt>DAY_OF_MONTH</tt> haben die gleiche Bedeutung.
        /// </summary>
        public const int DATE = 5;
        public const int DAY_OF_MONTH = 6;

        /// <summary>
        /// Wert der die Bedeutung hat 'Tag der Woche' (Montag, Dienstag etc.).
        /// </summary>
        public const int DAY_OF_WEEK = 7;
        public const int HOUR = 10;
        public const int HOUR_OF_DAY = 11;
        public const int MINUTE = 12;
        public const int SECOND = 13;
        public const int MILLISECOND = 14;
        /// <summary>
        /// Month constants count from 0, whereas DateTime.Month and the month argument of toDate
        /// count from 1.
        /// </summary>
        public const int JANUARY = 0;
        public const int FEBRUARY = 1;
        public const int MARCH = 2;
        public const int APRIL = 3;
        public const int MAY = 4;
        public const int JUNE = 5;
        public const int JULY = 6;
        public const int AUGUST = 7;
        public const int SEPTEMBER = 8;
        public const int OCTOBER = 9;
        public const int NOVEMBER = 10;
        public const int DECEMBER = 11;

        private const string TAG = "DateTools - ";

        /**
         * format ddMMyyyy
         */
        public static long toTimeInMillis(String a_Date) 
        {
            // Null or any length other than 8 returns 0 instead of throwing.
            if (a_Date == null || a_Date.Length != 8)
            {
                return 0L;
            }

            int day, month, year;
            string tmp;
            System.Globalization.Calendar lCalendar = new System.Globalization.GregorianCalendar();

            tmp = a_Date.Substring(0, 2);
            if (tmp != null && tmp.Length > 0)
            {
                // Non-digit characters make int.Parse throw FormatException, and an impossible day
                // or month makes ToDateTime throw ArgumentOutOfRangeException; neither is caught.
                day = int.Parse(tmp);

                tmp = a_Date.Substring(2, 2);
                if (tmp != null && tmp.Length > 0)
                {
                    month = Int32.Parse(tmp);
                    tmp = a_Date.Substring(4);
                    if (tmp != null && tmp.Length > 0)
                    {
                        year = Int32.Parse(tmp);
                        // Returns the ticks of midnight on that day, not milliseconds.
                        return (lCalendar.ToDateTime(year, month, day, 0, 0, 0, 0).Ticks);
                    }
                }
            }
            return 0L;
        }

        public static DateTime toDate(int year, int month, int day)
        {
            System.Globalization.Calendar lCalendar = new System.Globalization.GregorianCalendar();
            return (lCalendar.ToDateTime(year, month, day, 0, 0, 0, 0));
        }

        public static String dateToUTCWithoutHS(ref System.DateTime a_Date)
        {
            String date = dateToUTC(ref a_Date);
            // The first nine characters of the 16-character form are yyyyMMddT, so the time and
            // the Z are dropped but the T stays.
            return date.Substring(0, 9);
        }

        public static String dateToUTC(ref System.DateTime a_Date)
        {
            return dateToUTC(ref a_Date, true);
        }

        public static String dateToUTC(ref System.DateTime a_Date, bool a_GmtTimezone)
        {
            System.Globalization.Calendar calendar = new System.Globalization.GregorianCalendar();

            StringBuilder buffer = new StringBuilder(17);
            String val;
            int i, value = 0;

            int[] lFields = 
            {
                MONTH,
                DAY_OF_MONTH,
                HOUR_OF_DAY,
                MINUTE,
                SECOND
            };

            // When a_GmtTimezone is false the local fields are written unconverted, yet the result
            // still ends with Z.
            System.DateTime lDate = a_Date;

            // put the date at GMT
            if (a_GmtTimezone)
            {
                lDate = a_Date.ToUniversalTime();
            }

            // year
            buffer.Append(System.Convert.ToString(lDate.Year));

            // month day hour minute second
            for (i = 0; i < lFields.Length; i++)
            {
	            // Each field is padded to two digits, so 5 becomes 05 while 12 stays 12. The year
	            // is written without padding, so only four-digit years give the 16-character
	            // length that UTCToDate expects.
	            switch (lFields[i])
	            {
                    case MONTH:
		                value = lDate.Month;
		                break;
		            case DAY_OF_MONTH:
		                value = lDate.Day;
		                break;
		            case HOUR_OF_DAY:
		                value = lDate.Hour;
		                break;
		            case MINUTE:
		                value = lDate.Minute;
		                break;
		            case SECOND:
		                value = lDate.Second;
		                break;
	            }
	            val = System.Convert.ToString(value);
	            if (val.Length == 1)
	            {
		            buffer.Append("0");
	            }
	            buffer.Append(val);

	            // After the second field, the day, a T separates the date from the time.
	            if (i == 1)
	            {
		            buffer.Append("T");
	            }
            }
            buffer.Append("Z");

            return (buffer.ToString());
        }

        public static System.DateTime UTCToDate(string a_sDate)
        {
            return UTCToDate(a_sDate, false, false);
        }

        public static System.DateTime UTCToDate(string a_sDate, System.Boolean a_ForceGmtTime, System.Boolean a_ForceLocalTime)
        {
            // Starts from the current local time, so an unrecognised length returns now, and the
            // 8-character form keeps the current hour, minute and second.
            System.DateTime lDateTime = new System.DateTime(System.DateTime.Now.Ticks);
            int hours = lDateTime.Hour;
            int min = lDateTime.Minute;
            int sec = lDateTime.Second;

            if (a_sDate != null)
            {
                switch(a_sDate.Length)
                {
		            // Lengths 15, 16 and 19 are read by position as yyyyMMddTHHmmss; characters
		            // after position 15 are ignored and the character at position 8 is not
		            // checked.
		            case 19:
		            case 16:
		            case 15:

			            hours = int.Parse(a_sDate.Substring(9, 2));
			            min = int.Parse(a_sDate.Substring(11, 2));
			            sec = int.Parse(a_sDate.Substring(13, 2));

                        lDateTime = new System.DateTime(int.Parse(a_sDate.Substring(0, 4))
                            , int.Parse(a_sDate.Substring(4, 2))
                            , int.Parse(a_sDate.Substring(6, 2))
			                , hours
			                , min
			                , sec
                            , 0
                            , new GregorianCalendar());

			            break;

		            // yyyyMMdd only: the date comes from the text and the time of day from now.
		            case 8:

                        lDateTime = new System.DateTime(int.Parse(a_sDate.Substring(0, 4))
                            , int.Parse(a_sDate.Substring(4, 2))
                            , int.Parse(a_sDate.Substring(6, 2))
			                , hours
			                , min
			                , sec
                            , 0
                            , new GregorianCalendar());

			            break;
                }

                // Conversion to UTC runs when forced, or by default for the 16-character form;
                // a_ForceLocalTime only affects that default. A trailing Z marks the value as
                // already UTC, so ToUniversalTime leaves it unchanged; otherwise the parsed value
                // counts as local time and is shifted.
                if (a_ForceGmtTime || (!a_ForceLocalTime && (a_sDate.Length == 16)))
                {
                    if (a_sDate.EndsWith("Z"))
                    {
                        lDateTime = System.DateTime.SpecifyKind(lDateTime, System.DateTimeKind.Utc);
                    }
                    lDateTime = lDateTime.ToUniversalTime();
                }
            }
            return (lDateTime);
        }

        private static long onlyDay(long a_Date)
        {

            String date;
            System.DateTime c = new System.DateTime(a_Date);
            date = dateToUTC(ref c);
            // Replaces the time with 120000Z; the resulting 16-character string is read back as
            // UTC, giving the ticks of noon UTC on the input's UTC day.
            date = date.Substring(0, 9) + "120000Z";
            return (UTCToDate(date).Ticks);
        }

        public static long getRelativeSeconds(long a_Now, long a_StartTime)
        {
		    long diff = a_Now - a_StartTime;
		    // Adding 1000 before integer division adds one second: a difference of 0 gives 1, 999
		    // gives 1, and 1500 gives 2.
		    diff += 1000L;
		    return (diff/1000);
        }

        public static long getRelativeMinutes(long a_Now, long a_Date)
        {
            // Integer division truncates, so 119 seconds give 1 minute.
            return (getRelativeSeconds(a_Now, a_Date) / 60);
        }

        public static long getRelativeHours(long a_Now, long a_Date)
        {
            return (getRelativeMinutes(a_Now, a_Date) / 60);
        }

        public static System.DateTime HTTPToDate(System.String c)
        {
            // Parses with the current culture's formats and throws FormatException on text it
            // cannot read.
            System.DateTime DT= System.DateTime.Parse(c);
            return DT;
        }

        public static int CurrentDayOfMonth
        {
            get
            {
                DateTime DT = new System.DateTime(DateTime.Now.Ticks);
                return DT.Day;
            }
        }

        public static int CurrentDayOfWeek
        {
            get
            {
                DateTime DT = new System.DateTime(DateTime.Now.Ticks);
                // Sunday is 0 and Saturday is 6, following the DayOfWeek enum.
                return (int) DT.DayOfWeek;
            }
        }
    }
}
