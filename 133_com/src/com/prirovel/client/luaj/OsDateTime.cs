/*
 * Implements Lua-style os.time and os.date on top of .NET dates. time turns a date table, or the
 * current moment, into whole seconds since the Unix epoch. date turns seconds back into either a
 * nine-field table or a strftime-style string. strftime walks the format byte by byte and recurses
 * for composite specifiers. It takes weekday, month and AM/PM names and the locale formats from
 * tables held on the os value passed in, and fixedWidthField pads the numeric fields.
 */
using System;
using System.Globalization;

using org.luaj.vm;
using org.luaj.lib;

namespace com.prirovel.client.luaj
{
	public class OsDateTime
	{
		// constants
		private static readonly LString DATE_YEAR = new LString ("year");
		private static readonly LString DATE_MONTH = new LString ("month");
		private static readonly LString DATE_DAY = new LString ("day");
		private static readonly LString DATE_HOUR = new LString ("hour");
		private static readonly LString DATE_MIN = new LString ("min");
		private static readonly LString DATE_SEC = new LString ("sec");
		private static readonly LString DATE_WDAY = new LString ("wday");
		private static readonly LString DATE_YDAY = new LString ("yday");
		private static readonly LString DATE_ISDST = new LString ("isdst");
		/// <summary>
		/// A format equal to "*t", after any leading '!' is removed, makes date return a table
		/// instead of a string.
		/// </summary>
		private static readonly LString DATE_AS_TABLE = new LString ("*t");
		private static readonly LString DATE_FORMAT_US = LString.valueOf ("%m/%d/%y");
		private static readonly LString DATE_FORMAT_ISO8601 = LString.valueOf ("%Y-%m-%d");
		private static readonly LString TIME_FORMAT_24HOUR = LString.valueOf ("%H:%M");
		private static readonly LString TIME_FORMAT_24HOUR_WSECS = LString.valueOf ("%H:%M:%S");
		/// <summary>
		/// Sizes the hash part of the table built by date, which puts exactly these nine keys.
		/// </summary>
		private const int DATE_FIELDS = 9;
		private const int MILLISECONDS_PER_DAY = 86400000;

		/// <summary>
		/// Overwritten by every date call, so it holds whichever os library was passed most
		/// recently.
		/// </summary>
		private static OsBinding.OsLib oslib = null;
		//METHODS 
		public static LValue time (LTable t)
		{
			// 621355968000000000 below is the tick count from 0001-01-01 to 1970-01-01. For
			// example, 1970-01-02 00:00 UTC has that many ticks plus 864000000000, which gives
			// 86400000 ms.
			long msSinceUnixEpoch;
			if (t != null) {
				var cal = new GregorianCalendar ();
				// Year, month and day default to -1, so dateField throws when they are absent. The
				// hour defaults to noon, and minutes and seconds default to zero.
				int year = dateField (t, DATE_YEAR, -1);
				int month = dateField (t, DATE_MONTH, -1);
				int dayofmonth = dateField (t, DATE_DAY, -1);
				int hourofday = dateField (t, DATE_HOUR, 12);
				int minute = dateField (t, DATE_MIN, 0);
				int second = dateField (t, DATE_SEC, 0);
				// The DateTime constructor throws ArgumentOutOfRangeException for out-of-range
				// parts such as month 13; they are not normalised.
				var dt = new DateTime (year, month, dayofmonth, hourofday, minute, second, DateTimeKind.Local);
				var dto = new DateTimeOffset (dt);
				msSinceUnixEpoch = ((dto).UtcTicks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
			} else {
				//return current time
				var dt = DateTime.UtcNow;
				msSinceUnixEpoch = (dt.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
			}
			// Division truncates toward zero. A moment past 2038-01-19 03:14:07 UTC exceeds
			// Int32.MaxValue (2147483647), so the range check below returns nil for it.
			long secSinceUnixEpoch = msSinceUnixEpoch / 1000L;
			if (secSinceUnixEpoch >= System.Int32.MinValue && secSinceUnixEpoch <= System.Int32.MaxValue) {
				return LInteger.valueOf ((int)(secSinceUnixEpoch));
			}
			return LNil.NIL;
		}

		private static int dateField (LTable t, LString key, int defaultValue)
		{
			LValue val = t.getValu (key);
			// Only LNumber values count. Any other value, including a numeric string, is treated
			// as missing.
			if (val is LNumber) {
				return val.toNativeInt ();
			}
			// A negative default marks the field as required.
			if (defaultValue >= 0) {
				return defaultValue;
			}
			throw new LuaErrorException ("field '" + key + "' missing in date table");
		}

		public static LValue date (OsBinding.OsLib oslib, LValue valu, LValue optFormat, LValue time)
		{
			OsDateTime.oslib = oslib;
			long dtms;
			if (time != LNil.NIL) {
				// convert SECONDS to timezone offset with millisecond precision
				long ss = ((LNumber)time).toNativeInt ();
				dtms = ss * 1000L;
			} else {
				// get current time in millisecond precision timezone offset
				var t = (DateTime.UtcNow.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
				dtms = t;
			}
			// Without a format the output uses "%c", the current culture's short date and short
			// time.
			LString format = (optFormat == LNil.NIL) ? LString.valueOf ("%c") : optFormat.luaAsString ();
			bool isDateTableRequest = false;
			// A leading '!' selects UTC for both table and string output, despite the flag's name,
			// and is stripped before the format is matched.
			if (format.luaByte (0) == '!') {
				isDateTableRequest = true;
				format = format.substring (1, format.length ());
			}

			// tz is used only to compute the isdst field.
			var tz = isDateTableRequest ? TimeZoneInfo.Utc : TimeZoneInfo.Local;
			var cal = new GregorianCalendar ();
			// set up date for conversions
			var dt = new DateTime (dtms * TimeSpan.TicksPerMillisecond + 621355968000000000L, DateTimeKind.Utc);
			var dto = new DateTimeOffset (dt);
			// The local wall-clock time is the default, and it is replaced by UTC when '!' was
			// given.
			dt = dto.LocalDateTime;
			if (isDateTableRequest)
				dt = dto.UtcDateTime;
			// see which format to use
			if (DATE_AS_TABLE.Equals (format)) {
				// table format
				LTable t = new LTable (0, DATE_FIELDS);
				t.put (DATE_ISDST, LBoolean.valueOf (oslib.isDaylight (tz, dtms)));
				t.put (DATE_YEAR, LInteger.valueOf (cal.GetYear (dt)));
				t.put (DATE_MONTH, LInteger.valueOf (cal.GetMonth (dt)));
				t.put (DATE_DAY, LInteger.valueOf (cal.GetDayOfMonth (dt)));
				t.put (DATE_HOUR, LInteger.valueOf (cal.GetHour (dt)));
				t.put (DATE_MIN, LInteger.valueOf (cal.GetMinute (dt)));
				t.put (DATE_SEC, LInteger.valueOf (cal.GetSecond (dt)));
				// wday comes from DayOfWeek, so it ranges from 0 to 6 with Sunday as 0.
				t.put (DATE_WDAY, LInteger.valueOf ((int)cal.GetDayOfWeek (dt)));
				t.put (DATE_YDAY, LInteger.valueOf (cal.GetDayOfYear (dt)));
				return t;
			} else {
				// patterned format
				return strftime (valu, format, cal, dt);
			}
		}

		/// <summary>
		/// Starts the buffer at 1.5 times the format length, for example 15 bytes for a 10-byte
		/// format.
		/// </summary>
		private static LString strftime (LValue os, LString fmt, Calendar cal, DateTime dt)
		{
			int n = fmt.length ();
			LBuffer result = new LBuffer (n + (n >> 1));
			strftime (os, result, fmt, cal, dt);
			return result.toLuaString ();
		}

		/// <summary>
		/// Appends into the caller's buffer so that specifiers such as %D, %F and %r can expand
		/// their sub-formats in place.
		/// </summary>
		private static void strftime (LValue os, LBuffer lbuf, LString fmt, Calendar cal, DateTime dt)
		{
			int n = fmt.length ();
			for (int i = 0; i < n; i++) {
				int c = fmt.luaByte (i);
				if (c == '%') {
					// A lone '%' at the end of the format fails this test and is copied literally
					// by the append below.
					if (++i < n) {
						switch (fmt.luaByte (i)) {
						// %Z and %z produce no output.
						case 'Z':	// abbreviated time zone name or abbreviation
							continue;
						case 'z':	// offset from UTC
							continue;
						case 'a':	// abbreviated weekday name (e.g Wed)
							// The name tables are indexed from 1, so 1 is added: Sunday (0) reads
							// entry 1.
							lbuf.append (getLocaleDateString (os, "SHORT_DAYS", (int)cal.GetDayOfWeek (dt) + 1));
							continue;

						case 'A':	// full weekday name (e.g. Wednesday)
							lbuf.append (getLocaleDateString (os, "DAYS", (int)cal.GetDayOfWeek (dt) + 1));
							continue;

						case 'b':	// abbreviated month name (e.g. Sep)
						case 'h':	// abbreviated month name (e.g. Sep)
							lbuf.append (getLocaleDateString (os, "SHORT_MONTHS", cal.GetMonth (dt)));
							continue;

						case 'B':	// full month name (e.g. September)
							lbuf.append (getLocaleDateString (os, "MONTHS", cal.GetMonth (dt)));
							continue;

						case 'c':
							/* short date and short time */
							lbuf.append (dt.ToShortDateString () + " " + dt.ToShortTimeString ());
							continue;

						case 'C':	// century -- year2 / 100
							fixedWidthField (lbuf, cal.GetYear (dt) / 100, 2, true);
							continue;

						case 'd':	// day of the month: 01-31
							fixedWidthField (lbuf, cal.GetDayOfMonth (dt), 2, true);
							continue;

						case 'D':	/* %m/%d/%y */
							strftime (os, lbuf, DATE_FORMAT_US, cal, dt);
							continue;

						case 'e':	// day of the month
							fixedWidthField (lbuf, cal.GetDayOfMonth (dt), 2, false);
							continue;

						case 'F':	/* %Y-%m-%d */
							strftime (os, lbuf, DATE_FORMAT_ISO8601, cal, dt);
							continue;

						case 'H':	// 24-hour : 00-23
							fixedWidthField (lbuf, cal.GetHour (dt), 2, true);
							continue;

						// Maps hour 0 to 12 and hours 13 to 23 to 1 to 11, while hour 12 stays 12.
						// For example, 15 gives 03.
						case 'I': {   // 12-hour : 01-12
							int i12 = cal.GetHour (dt);
							if (i12 == 0) {
								i12 = 12;
							} else if (i12 > 12) {
								i12 %= 12;
							}
							fixedWidthField (lbuf, i12, 2, true);
							continue;
						}
						case 'j':	// day of year : 001-366
							fixedWidthField (lbuf, cal.GetDayOfYear (dt), 3, true);
							continue;

						case 'k':	// 24-hour : 0-23
							fixedWidthField (lbuf, cal.GetHour (dt), 2, false);
							continue;

						case 'l': {	// 12-hour : 1-12
							int i12 = cal.GetHour (dt);
							// Gives the same 1 to 12 mapping through modulo, padded with a space:
							// hour 0 gives " 12" and hour 9 gives " 9".
							fixedWidthField (lbuf, i12 % 12 == 0 ? 12 : i12 % 12, 2, false);
							continue;
						}
						case 'm':	// month of year : 01-12
							fixedWidthField (lbuf, cal.GetMonth (dt), 2, true);
							continue;

						case 'M':	// minutes: 00-59
							fixedWidthField (lbuf, cal.GetMinute (dt), 2, true);
							continue;

						case 'n':	// newline
							lbuf.append ((byte)'\n');
							continue;

						case 'p':	// am or pm
							// hour / 12 + 1 is 1 for hours 0 to 11 and 2 for hours 12 to 23,
							// selecting the first or second AM_PM entry.
							lbuf.append (getLocaleDateString (os, "AM_PM", cal.GetHour (dt) / 12 + 1));
							continue;

						case 'P':	// AM or PM
							lbuf.append (LString.valueOf (getLocaleDateString (os, "AM_PM", cal.GetHour (dt) / 12 + 1).toNativeString ().ToLower ()));
							continue;

						case 'r':	/* %I:%M:%S %p */
							// The locale format is itself a pattern, expanded recursively with the
							// same date.
							strftime (os, lbuf, getLocaleFormat (os, "LOCALE_AMPM_TIME"), cal, dt);
							continue;

						case 'R':	/* %H:%M */
							strftime (os, lbuf, TIME_FORMAT_24HOUR, cal, dt);
							continue;

						case 's': {	// seconds since Unix epoch
							// dt's Kind (Local, or Utc when '!' was given) sets the offset here,
							// so the original epoch second is recovered.
							var tzo = new DateTimeOffset (dt);
							var ticks = (tzo.UtcTicks - 621355968000000000L);
							var ms = ticks / TimeSpan.TicksPerMillisecond;
							var secSinceUnixEpoch = ((int)(ms / 1000L));
							lbuf.append (LString.valueOf (secSinceUnixEpoch));    						
							continue;
						}
						case 'S':	// seconds: 00-61
							fixedWidthField (lbuf, cal.GetSecond (dt), 2, true);
							continue;

						case 't':	// tab character
							lbuf.append ((byte)'\t');
							continue;

						case 'T':	/* %H:%M:%S */
							strftime (os, lbuf, TIME_FORMAT_24HOUR_WSECS, cal, dt);
							continue;

						// Moves Sunday from 0 to 7 so that Monday to Sunday read 1 to 7.
						case 'u': { // weekday : 1-7, Monday=1
							int w = (int)cal.GetDayOfWeek (dt);
							lbuf.append (LString.valueOf (w == 0 ? 7 : w));
							continue;
						}
						case 'w':	// weekday : 0-6, Sunday=0
							lbuf.append (LString.valueOf ((int)cal.GetDayOfWeek (dt)));
							continue;

						case 'x':	/* %m/%d/%y */
							strftime (os, lbuf, getLocaleFormat (os, "LOCALE_DATE"), cal, dt);
							continue;

						case 'X':	/* %H:%M:%S */
							strftime (os, lbuf, getLocaleFormat (os, "LOCALE_TIME"), cal, dt);
							continue;

						case 'y':	// two-digit year : 00-99
							fixedWidthField (lbuf, cal.GetYear (dt) % 100, 2, true);
							continue;

						case 'Y':	// full year
							// A width of 2 never truncates, so 2024 prints in full.
							fixedWidthField (lbuf, cal.GetYear (dt), 2, true);
							continue;

						case '%':	// %% = %
							lbuf.append ((byte)'%');
							continue;

						default:
							// An unknown specifier such as %q is emitted unchanged as "%q".
							lbuf.append ((byte)'%');

							// was expected to fall through; but not in C#.
							lbuf.append ((byte)fmt.luaByte (i));
							continue;
						}   
					}
				}
				// Bytes that are not '%' are copied as they are.
				lbuf.append ((byte)c);
			}
		}

		/// <summary>
		/// Returns os[tableName][index] as a string. It throws if os is not a table, if that
		/// subtable is missing or if the entry is nil.
		/// </summary>
		private static LString getLocaleDateString (LValue os, string tableName, int index)
		{
			if (os is LTable) {
				LTable osTable = (LTable)os;
				LValue val = osTable.getValu (LString.valueOf (tableName));
				if (val is LTable) {
					LTable nameTable = (LTable)val;
					LValue entry = nameTable.getValu (index);
					if (entry != LNil.NIL) {
						return entry.luaAsString ();
					}
				}
			}
			throw new LuaErrorException ("No Locale: Must initialize os." + tableName);
		}

		private static LString getLocaleFormat (LValue os, string formatName)
		{
			if (os is LTable) {
				LValue val = ((LTable)os).getValu (LString.valueOf (formatName));
				if (val != LNil.NIL) {
					return val.luaAsString ();
				}
			}
			throw new LuaErrorException ("No Locale: Must initialize os." + formatName);
		}

		/// <summary>
		/// Left-pads with zeros or spaces and never truncates. For example, 7 at width 3 with zeros
		/// gives "007", and 123 at width 2 gives "123".
		/// </summary>
		private static void fixedWidthField (LBuffer buf, int valu, int width, bool zeros)
		{
			LString val = LString.valueOf (valu);
			byte c = zeros ? (byte)'0' : (byte)' ';
			for (int k = val.length (); k < width; k++) {
				buf.append (c);
			}
			buf.append (val);
		}
	    
		/// <summary>
		/// Writes the sign and then hhmm. An offset of -19800000 ms gives 330 minutes, which is
		/// written as "-0530".
		/// </summary>
		private static void timeZoneField (LBuffer buf, TimeZoneInfo tz, DateTime dt)
		{
			int offset = (int)tz.GetUtcOffset (dt).TotalMilliseconds;
			if (offset < 0) {
				offset = -offset;
				buf.append ((byte)'-');
			} else {
				buf.append ((byte)'+');
			}
			int minutes = offset / 60000;
			fixedWidthField (buf, minutes / 60, 2, true);
			fixedWidthField (buf, minutes % 60, 2, true);
		}
		
	}
}
