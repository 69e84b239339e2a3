/*
 * Turns schedule and address data into display text: a time-of-day label, a list of short day
 * names, a category for a set of days, and a two-line address. The methods are independent static
 * helpers and share no state.
 */
using System;
using System.Collections.Generic;
using static CyvoTro.Constants;
using CyvoTro;

namespace DALVERO
{
    public class DTOUtil
    {
        /// <summary>
        /// timeToFire is a number of seconds added to today's midnight. For example, 30600 gives
        /// 8:30, shown as "At 8:30" in 24-hour mode or as "At 8:30am" otherwise; the result is
        /// lower-cased and the AM/PM marker comes from the current culture.
        /// </summary>
        public static String GetScheduleTime(TScheduleCheck sCheck)
        {
            DateTime today = DateTime.Today.AddSeconds(sCheck.timeToFire);
            String time = "H:mm";
            if(Util.Is24HourFormat)
             time = "H:mm";
            else 
                time = "h:mmtt";

          return "At "+today.ToString(time).ToLower();
        }

        /// <summary>
        /// Day names match case-insensitively, and unrecognised names add nothing. The first entry
        /// gets no separator and later ones get ", ", so ["MONDAY","friday"] gives " on Mon, Fri";
        /// an empty list gives just " on ".
        /// </summary>
        public static String GetScheduleString(List<String> daysToFire) {
            String formatStr = "{0}";
            String remainFormatStr = ", {0}";

            String timeSting = " on ";
            for (int i = 0; i < daysToFire.Count; i++)
            {
                String toUseStr = i == 0 ? formatStr : remainFormatStr;
                switch (daysToFire[i].ToUpper())
                {
                        case "SUNDAY": timeSting += String.Format(toUseStr,"Sun");
                        break;

                        case "SATURDAY": timeSting += String.Format(toUseStr, "Sat");
                        break;

                        case "MONDAY": timeSting += String.Format(toUseStr, "Mon");
                        break;

                        case "TUESDAY": timeSting += String.Format(toUseStr, "Tue");
                        break;

                        case "WEDNESDAY": timeSting += String.Format(toUseStr, "Wed");
                        break;

                        case "THURSDAY": timeSting += String.Format(toUseStr, "Thu");
                        break;

                        case "FRIDAY": timeSting += String.Format(toUseStr, "Fri");
                        break;
                }

            }

            return timeSting;


        }

        /// <summary>
        /// total counts every entry, including duplicates and unrecognised names, so any seven
        /// entries give EVERYDAY. WEEKDAYS needs exactly five weekday entries and no weekend entry,
        /// WEEKENDS needs exactly two weekend entries and no weekday entry, and anything else is
        /// OTHERS.
        /// </summary>
        public static TScheduleCategory GetScheduleCategory(List<String> daysToFire)
        {
            TScheduleCategory category = TScheduleCategory.OTHERS;
            int weekdayCheck = 0; ;
            int weekendCheck =0;
            int total = 0;
            foreach (String daystr in daysToFire)
            {
                total++;
                switch (daystr.ToUpper())
                {
                    case "SUNDAY":
                    case "SATURDAY":
                    weekendCheck++;
                        break;

                    case "MONDAY":
                    case "TUESDAY":
                    case "WEDNESDAY":
                    case "THURSDAY":
                    case "FRIDAY":
                     weekdayCheck++;
                    break;
                 } 
            }
            
                if (total == 7)
                {
                category = TScheduleCategory.EVERYDAY;
                }
                else if (weekdayCheck == 5 && weekendCheck == 0)
                {

                    category = TScheduleCategory.WEEKDAYS;
                }
                else if (weekendCheck == 2 && weekdayCheck == 0)
                {
                category = TScheduleCategory.WEEKENDS;
                }
            

            return category;
        }

        /// <summary>
        /// The shape depends on which of street and city are null. Both set gives "street\ncity,
        /// state"; only city gives an empty first line and then "city, state"; only street gives
        /// "street\nstate"; neither gives "unknown address".
        /// </summary>
        public static string formatTwoLineAddress(TAddress addr)
        {
            string fulladdr = null;
            if (addr.streetaddr == null && addr.city!=null)
            {
                 fulladdr = "\n" + addr.city + ", "
                    + addr.state;
                 return fulladdr;
            }
            if (addr.streetaddr != null && addr.city == null)
            {
                fulladdr = addr.streetaddr + "\n"
                   + addr.state;
                return fulladdr;
            }
            if (addr.streetaddr == null && addr.city == null)
            {
                fulladdr = "unknown address";
                return fulladdr;
            }

            fulladdr = addr.streetaddr + "\n" + addr.city + ", "
                   + addr.state;

            return fulladdr;

        }
    }
}
