/*
 * Each typed Param overload turns its value into text and funnels into the String overload. That
 * overload stores the text in Parameters and returns the same entry, so calls chain.
 */
using System;
using System.Reactive.Linq;
using System.Globalization;

namespace velneNex.Umbrella.Services.Contract.Analytics
{
	public static class AnalyticsEntryExtensions
	{
		public static IAnalyticsEntry Param(this IAnalyticsEntry entry, String name, bool value)
		{
			return entry.Param(name, value.ToString());
		}

		public static IAnalyticsEntry Param(this IAnalyticsEntry entry, String name, Int32 value)
		{
			return entry.Param(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public static IAnalyticsEntry Param(this IAnalyticsEntry entry, String name, UInt64 value)
		{
			return entry.Param(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public static IAnalyticsEntry Param(this IAnalyticsEntry entry, String name, TimeSpan value)
		{
			// Example: 1 hour, 2 minutes and 3.5 seconds is written as 1:02:03.5.
			return entry.Param(name, value.ToString("g", CultureInfo.InvariantCulture));
		}

		public static IAnalyticsEntry Param(this IAnalyticsEntry entry, String name, String value)
		{
			// Indexer assignment, so a repeated name replaces the earlier value.
			entry.Parameters[name] = value;
			return entry;
		}
	}
}
