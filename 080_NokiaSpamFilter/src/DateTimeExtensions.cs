/*
 * Week and day range checks against the local clock, where StartOfWeek gives midnight of the
 * week's first day.
 */
using System;

namespace Nokia.SpamFilter
{
	public static class DateTimeExtensions
	{
		public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
		{
			int diff = dt.DayOfWeek - startOfWeek; // ensure the diff is positive value
			// Example: a Sunday with a Monday start gives 0 - 1 = -1, which becomes 6 days back.
			if (diff < 0) { diff += 7; }
			return dt.AddDays(-1 * diff).Date;
		}

		public static bool WithinWeek(this DateTime dt)
		{
			DateTime monday = StartOfWeek(DateTime.Now, DayOfWeek.Monday);
			return (dt >= monday.Date && dt < monday.Date.AddDays(7 + 1));
		}

		public static bool WithinToday(this DateTime dt)
		{
			DateTime today = DateTime.Now.Date;
			return (dt >= today && dt < today.AddDays(1));
		}
	}
}
