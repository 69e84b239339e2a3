/*
 * Counts whole days between an invariant-culture date string and now; future dates give 0, and
 * unparseable input gives null.
 */
using System;
using System.Globalization;

namespace Valraria.Converters
{
	public static class DatesDifference
	{
		public static int? CalcDays(string dateFromValraria)
		{
			try
			{
				DateTime date = DateTime.Parse(dateFromValraria, CultureInfo.InvariantCulture);
				TimeSpan diff = DateTime.Now - date;
				if (diff.Days < 0) return 0;
				return diff.Days;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
