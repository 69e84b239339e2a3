/*
 * Turns a day count held as a string into a localized "ago" phrase; TimePeriodConverter feeds it
 * the result of DatesDifference.CalcDays, and null or empty input returns an empty string.
 */
using Valraria.Resources.Localization;
using System;

namespace Valraria.Converters
{
	public static class DayConverter
	{
		private const string zeroDay = "0";
		private const string oneDay = "1";

		public static string Convert(string days)
		{
			int daysAsInt = 0;
			string retVal = string.Empty;

			if (!string.IsNullOrEmpty(days))
			{
				if (days.Equals(zeroDay)) retVal = AppResources.TODAY_STRING;
				else if (days.Equals(oneDay)) retVal = days + " " + AppResources.DAY_AGO_STRING;
				else if (int.TryParse(days, out daysAsInt))
				{
					// Above 90 days the count switches to whole months by integer division, so 95
					// gives 3 months; non-numeric text falls through to the today phrase.
					if (daysAsInt > 90)
						retVal = (daysAsInt / 30) + " " + AppResources.MONTHS_AGO_STRING;
					else
						retVal = days + " " + AppResources.DAYS_AGO_STRING;
				}
				else retVal = AppResources.TODAY_STRING;
			}
			return retVal;
		}
	}
}
