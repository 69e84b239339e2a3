/*
 * Static helpers for the sync code: conversions between DateTime ticks and compact ISO 8601 text
 * in a basic form (YYYYMMDDTHHMMSSZ) and an extended form (YYYY-MM-DDTHH:MM:SSZ), short display
 * dates, splitting and delimiter joining of strings, the two-step MD5/Base64 digest for SyncML 1.1
 * login, hex dumps and hash mixing. No method keeps state between calls; the only shared values
 * are the two delimiter fields. dateToUTC writes the layouts that UTCToDate parses back and that
 * isUtc recognises by length and separator position. Wherever ticks are converted to UTC they are
 * read as local time, because new DateTime(long) has an unspecified Kind.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using com.tortatra.app;

namespace com.tortatra.utils
{
    /// <summary>
    /// Every member is static; the public constructor yields an instance with nothing to use.
    /// </summary>
    public sealed class BUtils
    {
        /// <summary>
        /// ASCII record-separator control character that listToString places between fields; it is
        /// not readonly, so other code can reassign it.
        /// </summary>
        public static char CHAR_DELIMITER = (char)0x1E;
        /// <summary>
        /// Computed once during type initialization, so a later reassignment of CHAR_DELIMITER does
        /// not change this string.
        /// </summary>
        public static readonly string STRING_DELIMITER = Convert.ToString(CHAR_DELIMITER);

        /// <summary>
        /// These values only act as switch labels in dateToUTC and need only be distinct; output
        /// order comes from the mCalendarField array.
        /// </summary>
        private const int FIELD_MONTH = 2;
        private const int FIELD_DAY = 6;
        private const int FIELD_HOUR = 11;
        private const int FIELD_MINUTE = 12;
        private const int FIELD_SECOND = 13;

        public BUtils()
        {
        }

        /** Return Gmt time in format yyyyMMddTHHmmssZ */
        public static string GmtTime
        {
            get
            {
                // System.DateTime has to be written in full here, because inside this class the
                // bare name DateTime in an expression binds to the string property below; local
                // now is converted to UTC and written in the 16-character basic form.
                return BUtils.dateToUTC (System.DateTime.Now.Ticks);
            }
        }

        public static string DateTime
        {
            get
            {
                // Current local time in the short MM/dd HH:mm display form of dateToString, which
                // also logs the value when BAppConfig.DEBUG is set.
                return BUtils.dateToString (System.DateTime.Now.Ticks);
            }
        }

        /**
            Convert long date to string UTC - Format date=YYYYMMDDTHHMMSSZ
        */
        public static string dateToUTC (long a_Date)
        {
            // Converts to UTC and writes the basic form with time and a trailing Z.
            return BUtils.dateToUTC (a_Date, true, false, false);
        }

        public static string dateToUTCInLocalTime (long a_Date)
        {
            // Same basic pattern, trailing Z included, but the ticks are formatted as given with
            // no UTC conversion.
            return BUtils.dateToUTC (a_Date, false, false, false);
        }

        public static string dateToUTC (long a_Date, bool a_GmtTimezone,
                                        bool a_ExtendedFormat, bool a_DateOnly)
        {
            GregorianCalendar lCal = new GregorianCalendar ();
            StringBuilder lDateFormat = new StringBuilder (17);
            string lValue;
            int i, lField = 0;
            // This array sets the output order; when a_DateOnly is set, only its first two entries
            // (month, day) are written after the year.
            int[] mCalendarField = { FIELD_MONTH, FIELD_DAY, FIELD_HOUR, FIELD_MINUTE, FIELD_SECOND };
            int lSize = mCalendarField.Length;

            if (a_DateOnly) {
                lSize = 2;
            }
            // Kind is Unspecified, which ToUniversalTime treats as local, so the ticks must be
            // local when a_GmtTimezone is true.
            DateTime lGmtDate = new DateTime (a_Date);

            if (a_GmtTimezone) {
                lGmtDate = lGmtDate.ToUniversalTime ();
            }

					// The year is not padded, so only four-digit years keep the fixed positions
					// that UTCToDate and isUtc rely on.
					lDateFormat.Append (Convert.ToString (lGmtDate.Year));
            if (a_ExtendedFormat) {
                lDateFormat.Append ("-");
            }

            for (i = 0; i < lSize; i++) {
                switch (mCalendarField [i]) {
                    case FIELD_MONTH:
                        lField = lGmtDate.Month;
                        break;

                    case FIELD_DAY:
                        lField = lGmtDate.Day;
                        break;

                    case FIELD_HOUR:
                        lField = lGmtDate.Hour;
                        break;

                    case FIELD_MINUTE:
                        lField = lGmtDate.Minute;
                        break;

                    case FIELD_SECOND:
                        lField = lGmtDate.Second;
                        break;
                }

					// Each field is zero-padded to two digits: month 3 becomes 03, minute 45 stays
					// 45.
					lValue = Convert.ToString (lField);
                if (lValue.Length == 1) {
                    lDateFormat.Append ("0");
                }
                lDateFormat.Append (lValue);
                // The T follows the day (index 1) unless the output is date-only; in extended form
                // a hyphen follows the month and colons follow hour and minute. For month 3, day
                // 5, hour 14, minute 7, second 9 the basic tail is 0305T140709Z and the extended
                // tail is -03-05T14:07:09Z.
                if (i == 1 && !a_DateOnly) {
                    lDateFormat.Append ("T");
                } else {
                    if (a_ExtendedFormat) {
                        if (i == 0) {
                            lDateFormat.Append ("-");
                        } else if (i == 2 || i == 3) {
                            lDateFormat.Append (":");
                        }
                    }
                }
            }

            // Date-only output has no Z, giving YYYYMMDD or YYYY-MM-DD.
            if (!a_DateOnly) {
                lDateFormat.Append ("Z");
            }

            return lDateFormat.ToString ();
        }

        /**
         * Convert String UTC - Format date=YYYYMMDDTHHMMSSZ to a Date variable.
         * @param  a_sDate : the input UTC date (currently we only support format YYYYMMDDTHHMMSSZ).
         * @return a Date object representing the input UTC date time.
         * */
        public static DateTime UTCToDate (string a_sDate)
        {
            // Parses the basic form only, with no timezone handling.
            return BUtils.UTCToDate (a_sDate, false, false, false);
        }

        /**
         * Convert String UTC - Format date=YYYYMMDDTHHMMSSZ to a Date variable.
         */
        public static DateTime UTCToDate (string a_sDate, bool a_ForceGmtTime, bool a_ForceLocalTime, bool a_ExtendedFormat)
        {
            // The current time is returned when a_sDate is null or has an unrecognised length; it
            // also supplies the milliseconds, and for an 8-character date the time of day, that
            // the text does not carry.
            DateTime lDate = System.DateTime.Now;
            DateTime lGmtCal = new DateTime (lDate.Ticks);
            DateTime lLocalCal = new DateTime (System.DateTime.Now.Ticks);

            if (a_sDate != null) {
                // The result always has Kind Unspecified: a trailing Z is accepted but no timezone
                // conversion is applied.
                if (a_ExtendedFormat) {
                    int lLength = a_sDate.Length;
                    // Length selects the layout: 19 or 20 means YYYY-MM-DDTHH:MM:SS with an
                    // optional Z, and 10 means YYYY-MM-DD. Separators are skipped by fixed
                    // offsets, not checked.
                    switch (lLength) {
                        case 19:
                        case 20:
                            // int.Parse throws FormatException on non-digit text and the DateTime
                            // constructor throws ArgumentOutOfRangeException on values such as
                            // month 13; neither exception is caught here.
                            lLocalCal = new DateTime (int.Parse (a_sDate.Substring (0, 4)),
                                                    int.Parse (a_sDate.Substring (5, 2)),
                                                    int.Parse (a_sDate.Substring (8, 2)),
                                                    int.Parse (a_sDate.Substring (11, 2)),
                                                    int.Parse (a_sDate.Substring (14, 2)),
                                                    int.Parse (a_sDate.Substring (17, 2)), lGmtCal.Millisecond);
                            break;

                        // Extended date-only input yields midnight, whereas the basic 8-character
                        // case keeps the current time of day.
                        case 10:
                            lLocalCal = new DateTime (int.Parse (a_sDate.Substring (0, 4)),
                                                    int.Parse (a_sDate.Substring (5, 2)),
                                                    int.Parse (a_sDate.Substring (8, 2)));

                            break;

                        default:
                            break;
                    }

                } else {
                    // 15 or 16 characters means YYYYMMDDTHHMMSS with an optional Z; the hour
                    // starts at index 9, so the T at index 8 is skipped.
                    switch (a_sDate.Length) {
                        case 15:
                        case 16:
								lLocalCal = new DateTime (int.Parse (a_sDate.Substring (0, 4)),
														  int.Parse (a_sDate.Substring (4, 2)),
														  int.Parse (a_sDate.Substring (6, 2)),
														  int.Parse (a_sDate.Substring (9, 2)),
														  int.Parse (a_sDate.Substring (11, 2)),
														  int.Parse (a_sDate.Substring (13, 2)), lGmtCal.Millisecond);

								break;

                        case 8: // this is a date
								lLocalCal = new DateTime (int.Parse (a_sDate.Substring (0, 4)),
														  int.Parse (a_sDate.Substring (4, 2)),
														  int.Parse (a_sDate.Substring (6, 2)),
														  lGmtCal.Hour, lGmtCal.Minute, lGmtCal.Second, lGmtCal.Millisecond);
							break;

                        // Any other length falls through, and the current time is returned instead
                        // of an error.
                        default:
                            break;
                    }
                }
            }

            return lLocalCal;
        }

        /**
            Convert long date to string local date - Format date=MM/dd HH:mm AM/PM
        */
        public static string dateToString (long a_Date)
        {
            // Short display form without seconds.
            string lDate = BUtils.dateToString (a_Date, false);

            if (BAppConfig.DEBUG) {
					BSyncDBLogger.debug ("dateToString : " + a_Date + ", result = " + lDate);
            }

            return lDate;
        }

        /**
            Convert long date to string local date - Format date=MM/dd HH:mm:ss.XXX AM/PM
        */
        public static string dateToString (long a_Date, bool a_ReturnSeconds)
        {
            // The ticks are used as given, without timezone conversion; month and day are padded
            // to two digits, and the seconds block is added only when a_ReturnSeconds is true.
            StringBuilder lDate = new StringBuilder (20);
				DateTime lCal = new DateTime (a_Date);

            if (lCal.Month <= 9) {
                lDate.Append ("0");
            }
            lDate.Append (lCal.Month);
            lDate.Append ("/");
            if (lCal.Day < 10) {
                lDate.Append ("0");
            }
            lDate.Append (lCal.Day);
            lDate.Append (" ");
            if (lCal.Hour == 0) {
                lDate.Append ("12");
            } else {
                if (lCal.Hour < 10) {
                    lDate.Append ("0");
                }
                lDate.Append (lCal.Hour);
            }
            lDate.Append (":");
            if (lCal.Minute < 10) {
                lDate.Append ("0");
            }
            lDate.Append (lCal.Minute);
            if (a_ReturnSeconds) {
                lDate.Append (":");
                if (lCal.Second < 10) {
                    lDate.Append ("0");
                }
                lDate.Append (lCal.Second);
                lDate.Append (".");
                lDate.Append (lCal.Millisecond);
            }
            if (lCal.Hour > 12) {
                lDate.Append (" PM");
            } else {
                lDate.Append (" AM");
            }
            return lDate.ToString ();
        }

        /**
            Convert date to string local date - Format date=dd/MM/yy
        */
        public static string dateToStringWithoutTime (ref DateTime a_Date)
        {
            // Day-first short date dd/MM/yy; a_Date is passed by ref but only read.
            StringBuilder lDate = new StringBuilder (20);

            if (a_Date.Day < 10) {
                lDate.Append("0");
            }

            lDate.Append (a_Date.Day);
            lDate.Append ("/");

            if (a_Date.Month <= 9) {
                lDate.Append ("0");
            }

            lDate.Append (a_Date.Month);
            lDate.Append ("/");
            // Drops the first two characters of the year text, so a four-digit year keeps its last
            // two digits.
            lDate.Append (Convert.ToString (a_Date.Year).Substring (2));
            return lDate.ToString ();
        }

        /**
           Split the String in input on the given character
        */
        public static string[] split (string a_String, char a_Char, bool a_Trim)
        {
            int i;
            int countStart = 0;
            string[] lResult;
            List<String> lTemp = new List<String> ();

            // Each occurrence of a_Char closes the current piece, so adjacent delimiters yield
            // empty pieces: "a,,b" on ',' gives a, empty, b. A null a_String throws
            // NullReferenceException here.
            for (i = 0; i < a_String.Length; i++) {
                if (a_String [i] == a_Char) {
                    if (a_Trim) {
                        lTemp.Add (a_String.Substring (countStart, i - countStart).Trim ());
                    } else {
                        lTemp.Add (a_String.Substring (countStart, i - countStart));
                    }

                    countStart = i + 1;
                }
            }

            // When the text ends with the delimiter or is empty, a final empty piece is added:
            // "a,b," gives a, b, empty, and "" gives one empty string.
            if (countStart != a_String.Length) {
                if (a_Trim) {
                    lTemp.Add (a_String.Substring (countStart).Trim ());
                } else {
                    lTemp.Add (a_String.Substring (countStart));
                }
            } else {
                lTemp.Add ("");
            }

            if (lTemp.Count > 0) {
                lResult = lTemp.ToArray ();
            } else {
                lResult = new string[1];

                if (a_Trim) {
                    lResult [0] = a_String.Trim ();
                } else {
                    lResult [0] = a_String;
                }
            }

            return lResult;
        }

        public static string[] split (string a_String, string a_Separator, bool a_Trim)
        {
            int countEnd;
            int countStart = 0;
            string[] lResult;
            List<String> lTemp = new List<String> ();

            do {
                // string.IndexOf(string, int) compares using the current culture; after a match
                // the search resumes just past the separator, so "a::b" split on "::" gives a and
                // b.
                countEnd = a_String.IndexOf (a_Separator, countStart);
    				 if (countEnd > -1) {
                    if (a_Trim) {
                        lTemp.Add (a_String.Substring (countStart, countEnd - countStart).Trim ());
                    } else {
                        lTemp.Add (a_String.Substring (countStart, countEnd - countStart));
                    }

                    countStart = countEnd + a_Separator.Length;
                }
            } while (countEnd > -1);

            // Same trailing rule as the char version: a separator at the very end adds an empty
            // last piece.
            if (countStart != a_String.Length) {
                if (a_Trim) {
                    lTemp.Add (a_String.Substring (countStart).Trim ());
                } else {
                    lTemp.Add (a_String.Substring (countStart));
                }
            } else {
                lTemp.Add ("");
            }

            if (lTemp.Count > 0) {
                lResult = lTemp.ToArray ();
            } else {
                lResult = new string[1];

                if (a_Trim) {
                    lResult [0] = a_String.Trim ();
                } else {
                    lResult [0] = a_String;
                }
            }

            return lResult;
        }

        /// <summary>
        /// The second hash runs over text: the Base64 string of MD5(login:password) joined to the
        /// nonce by ':', and the result is the Base64 text of that MD5.
        /// </summary>
        public static string getMD5Key (string a_Login, string a_Password, string a_Nonce)
        {
            StringBuilder lTextToCheck = new StringBuilder (64);
            string lReturnValue = null;

            lTextToCheck.Append (a_Login);
            lTextToCheck.Append (":");
            lTextToCheck.Append (a_Password);

            // first step in md5 for syncml1.1
            // md5( Base64 (userid:pass) )
            string lTemp;

            byte[] lMD5ValueBase64 = Base64.encodeBase64 (getMD5SValue (lTextToCheck.ToString ()));
				// Base64 output is ASCII, so decoding it as UTF-8 gives exactly those characters.
				lTemp = System.Text.Encoding.UTF8.GetString(lMD5ValueBase64, 0, lMD5ValueBase64.Length);

				if (BAppConfig.DEBUG) {
					BSyncDBLogger.debug ("First step in MD5 check for syncml 1.1: Base64(MD5(login:password)) computed");
            }

            // second step in md5 for syncml1.1
            // md5( nounceFromServer : md5( Base64 (userid:pass) ) )
            lMD5ValueBase64 = Base64.encodeBase64 (getMD5SValue (lTemp + ":" + a_Nonce));
				lReturnValue = System.Text.Encoding.UTF8.GetString(lMD5ValueBase64, 0, lMD5ValueBase64.Length);

				if (BAppConfig.DEBUG) {
					BSyncDBLogger.debug ("Final result for MD5 check for syncml 1.1: Base64(MD5('first result':nonce)) computed");
            }

            lTextToCheck = null;
            lMD5ValueBase64 = null;

            return lReturnValue;
        }

        //-------------------------------------------------------------------
        private static byte[] getMD5SValue (string sTextToCheck)
        {
            byte[] md5Value = null;

            MD5 ht = new MD5 (sTextToCheck);
            // Returns the digest bytes that Final produces for the given text.
            md5Value = ht.Final ();

            return md5Value;
        }

        /**
         * Change a date (user space) in a string to compare with
         *  the SyncML messages format : ISO8601 and RTF3339 (=UTC).
         *
         * @param a_Date Date submitted
         * @return String RFC3339 date
         */
        public static string toUtc (DateTime a_Date)
        {
            // Formats the value as given and appends a literal Z, with no conversion to UTC.
            return BUtils.toUtc (ref a_Date, null);
        }

        /// <summary>
        /// The 19-character output with milliseconds is longer than the 16 characters isUtc
        /// accepts.
        /// </summary>
        public static string toExtendedUtc (ref DateTime a_Date)
        {
            // The date is converted to UTC before formatting.
            DateTime cal = a_Date.ToUniversalTime ();
            // In .NET format strings milliseconds are "fff", not "SSS".
            return cal.ToString ("yyyyMMdd'T'HHmmssfff'Z'");
        }

        public static string toString (ref DateTime a_Date)
        {
            // Converted to UTC first (Unspecified counts as local); the result uses a space
            // instead of T and has no Z, as in YYYY-MM-DD HH:MM:SS.mmm.
            DateTime cal = a_Date.ToUniversalTime ();
            return cal.ToString ("yyyy-MM-dd HH:mm:ss.fff");
        }

        /**
         * As toUtc (DateTime), but allow to specify a specific timezone information
         *
         * @param a_Date Date submitted
         * @param a_TimeZone the timezone information to be used
         * @return String RFC3339 date
         */
        public static string toUtc (ref DateTime a_Date, TimeZoneInfo a_TimeZone)
        {
            // The value is shifted into the given zone, but the format still ends in a literal Z
            // whatever that zone's offset.
            if (a_TimeZone != null) {
                return TimeZoneInfo.ConvertTime(a_Date, a_TimeZone).ToString ("yyyyMMdd'T'HHmmss'Z'");
            }

            return a_Date.ToString ("yyyyMMdd'T'HHmmss'Z'");
        }

        /**
         * Verify if a date is in UTC.
         *
         * @param a_Date String to check
         * @return Boolean
         */
        public static bool isUtc (string a_Date)
        {
			  if (a_Date == null) {
				  return false;
			  }

			  // Only the shape is checked: length 16 with T at index 8 and Z at index 15, the
			  // basic form dateToUTC writes; the digits are not validated.
			  if (a_Date.Length == 16 && a_Date [8] == 'T'
				  && a_Date [15] == 'Z') {
				  return true;
			  }

			  return false;
        }

        /**
        * Verify if a date is in local time.
        *
        * @param a_Date String to check
        * @return Boolean
        */
        public static bool isLocalTime (string a_Date)
        {
            if (a_Date == null) {
                return false;
            }

            // Basic form without Z: length 15 and T at index 8. The 16-character UTC form fails
            // the length test.
            if (a_Date.Length == 15 && a_Date [8] == 'T') {
					 return true;
				}

            return false;
        }

        /**
         * Method to check if both string are identical or if a_String2 is 
         *  a subpath (ex. /3g/main/tor2/core and  /3g/main/tor2/core/sip )
         * 
         * @param a_String1
         * @param a_String2
         * @return
         */
        public static bool startsWith (string a_String1, string a_String2)
        {
				// True when the strings are ordinally equal, or when a_String1 continues a_String2
				// with a '/': ("/a/b/c", "/a/b") gives true and ("/a/bc", "/a/b") gives false. Two
				// nulls give true; a null a_String1 alone throws NullReferenceException.
				// StartsWith here uses the current culture.
				if (string.CompareOrdinal (a_String1, a_String2) == 0 || (a_String1.StartsWith(a_String2) && a_String1[a_String2.Length] == '/')) {
					return true;
				}

            return false;
        }

        /**
         * Special toString for StringBuilder working with SyncMLParser
         * 
         * @param a_UnknownFields
         * @param a_AverageSize
         * @return
         */
        public static string listToString (IList a_UnknownFields, int a_AverageSize)
        {
            // A null or empty list gives null, while a list holding only empty strings gives an
            // empty string.
            if (a_UnknownFields == null || a_UnknownFields.Count == 0) {
                return null;
            }

            bool lFirstElement = true;
            StringBuilder lBuilder = new StringBuilder (a_UnknownFields.Count * a_AverageSize);
            // Each item is cast to string, so a non-string item throws InvalidCastException and a
            // null item throws at element.Length. Empty strings are skipped without a delimiter,
            // so a, empty, b becomes a, separator, b.
            foreach (string element in a_UnknownFields) {
                if (element.Length != 0) {
                    if (!lFirstElement) {
                        lBuilder.Append (CHAR_DELIMITER);
                    } else {
                        lFirstElement = false;
                    }

                    lBuilder.Append (element);
                }
            }

            return lBuilder.ToString ();
        }

        /// <summary>
        /// Hex dump: a leading CRLF, then per 16 bytes one line holding the offset as an
        /// eight-digit zero-padded decimal number, each byte as two lowercase hex digits and a
        /// space, and a text column where bytes 32 to 126 print as characters and all others as
        /// dots.
        /// </summary>
        public static StringBuilder bytesToHexa (byte[] a_Data)
        {
            if (a_Data == null || a_Data.Length == 0) {
                return null;
            }

            StringBuilder lBuilder = new StringBuilder (a_Data.Length * 5);
            int lPos = 0, lLast = 0, lOut = 0;

            lBuilder.Append ("\r\n");
            for (int i = 0; i < a_Data.Length; i++) {
                string lTemp;

                // lOut counts the bytes already dumped, so line offsets run 00000000, 00000016,
                // 00000032 in decimal.
                if (lPos == 0) {
                    lTemp = Convert.ToString (lOut);

                    for (int j = 0; j < 8 - lTemp.Length; j++) {
                        lBuilder.Append ("0");
                    }

                    lBuilder.Append (lTemp);
                    lBuilder.Append (" ");
                }
                lOut += 1;

                lTemp = Convert.ToString (a_Data [i] & 0xFF, 16);
                if (lTemp.Length == 1) {
                    lBuilder.Append ("0");
                }

                lBuilder.Append (lTemp);
                lBuilder.Append (" ");
                lPos += 1;

                // After the sixteenth byte of a line, the text column for bytes lLast through i is
                // written, the line is closed, and lLast moves to the next line's first byte.
                if (lPos > 15) {
                    for (int j = lLast; j <= i; j++) {
                        if (a_Data [j] >= 32 && a_Data [j] < 127) {
                            lBuilder.Append ((char)a_Data [j]);
                        } else {
                            lBuilder.Append (".");
                        }
                    }

                    lBuilder.Append ("\r\n");
                    lPos = 0;
                    lLast = i + 1;
                }
            }

            // A short last line gets three spaces per missing byte so its text column lines up:
            // bytes 41 00 7F give 00000000 41 00 7f, then 39 spaces, then A.. as text.
            if (lPos < 16 && lPos != 0) {
                for (int j = lPos; j < 16; j++) {
                    lBuilder.Append ("   ");
                }

                for (int j = lLast; j < a_Data.Length; j++) {
                    if (a_Data [j] >= 32 && a_Data [j] < 127) {
                        lBuilder.Append ((char)a_Data [j]);
                    } else {
                        lBuilder.Append (".");
                    }
                }
            }

            // This CRLF is added even when the data fills whole lines, so a length that is a
            // multiple of 16 ends with an empty line.
            lBuilder.Append ("\r\n");
            return lBuilder;
        }

        /// <summary>
        /// Same layout as the StringBuilder version, but each completed line is written to a_Output
        /// as UTF-8 bytes and the builder is restarted, so at most one line is held in memory. The
        /// stream is neither flushed nor closed.
        /// </summary>
        public static void bytesToHexa (byte[] a_Data, Stream a_Output)
        {
            if (a_Data == null || a_Data.Length == 0) {
                return;
            }

            StringBuilder lBuilder = new StringBuilder (100);
            int lPos = 0, lLast = 0, lOut = 0;

            lBuilder.Append ("\r\n");

            for (int i = 0; i < a_Data.Length; i++) {
                string lTemp;

                if (lPos == 0) {
                    lTemp = Convert.ToString (lOut);

                    for (int j = 0; j < 8 - lTemp.Length; j++) {
                        lBuilder.Append ("0");
                    }

                    lBuilder.Append (lTemp);
                    lBuilder.Append (" ");
                }
                lOut += 1;

                lTemp = Convert.ToString (a_Data [i] & 0xFF, 16);
                if (lTemp.Length == 1) {
                    lBuilder.Append ("0");
                }

                lBuilder.Append (lTemp);
                lBuilder.Append (" ");
                lPos += 1;

                if (lPos > 15) {
                    for (int j = lLast; j <= i; j++) {
                        if (a_Data [j] >= 32 && a_Data [j] < 127) {
                            lBuilder.Append ((char)a_Data [j]);
                        } else {
                            lBuilder.Append (".");
                        }
                    }

                    lBuilder.Append ("\r\n");

                    // An IOException is logged only when debugging is on, and the dump carries on
                    // with the next line; other exceptions, such as the one a null a_Output
                    // causes, propagate.
                    try {
                        byte[] pStringByteArray = System.Text.Encoding.UTF8.GetBytes (lBuilder.ToString ());
                        a_Output.Write (pStringByteArray, 0, pStringByteArray.Length);
                    } catch (IOException e) {
                        if (BAppConfig.DEBUG) {
                            BSyncDBLogger.error (e);
                        }
                    }

                    lBuilder = new StringBuilder (100);
                    lPos = 0;
                    lLast = i + 1;
                }
            }

            if (lPos < 16 && lPos != 0) {
                for (int j = lPos; j < 16; j++) {
                    lBuilder.Append ("   ");
                }

                for (int j = lLast; j < a_Data.Length; j++) {
                    if (a_Data [j] >= 32 && a_Data [j] < 127) {
                        lBuilder.Append ((char)a_Data [j]);
                    } else {
                        lBuilder.Append (".");
                    }
                }
            }

            lBuilder.Append ("\r\n");

            // The last write carries the padded final line, if any, and the closing CRLF.
            try {
                byte[] pStringByteArray = System.Text.Encoding.UTF8.GetBytes (lBuilder.ToString ());
                a_Output.Write (pStringByteArray, 0, pStringByteArray.Length);
            } catch (IOException e) {
                if (BAppConfig.DEBUG) {
                    BSyncDBLogger.error (e);
                }
            }
        }

        /// <summary>
        /// Two lowercase hex digits per byte with no separators, e.g. 0A FF gives 0aff; null or
        /// empty input returns null.
        /// </summary>
        public static StringBuilder bytesToHexaRaw (byte[] a_Data)
        {
            if (a_Data == null || a_Data.Length == 0) {
                return null;
            }

            StringBuilder lBuilder = new StringBuilder (2 * a_Data.Length);
            for (int i = 0; i < a_Data.Length; i++) {
                string lTemp;

                lTemp = Convert.ToString (a_Data [i] & 0xFF, 16);
                if (lTemp.Length == 1) {
                    lBuilder.Append ("0");
                }

                lBuilder.Append (lTemp);
            }

            return lBuilder;
        }

        /// <summary>
        /// Convert a hexadecimal string into a binary string.
        /// WARNING, only true ascii chars are currently supported
        /// </summary>
        /// <returns>The to string.</returns>
        /// <param name="hex">Hexadecimal string to be converted.</param>
        public static string convertHexToString (string hex)
        {
            if (hex == null || hex.Length == 0) {
                return null;
            }

            StringBuilder lBuilder = new StringBuilder ();

            // Each pair of hex digits becomes one char with that code (0 to 255), with no UTF-8
            // decoding. An odd trailing digit is ignored, so "414" gives A, and non-hex text
            // throws FormatException.
            for (int i = 0; i < hex.Length - 1; i += 2) {
                string hexString = hex.Substring (i, (i + 2) - i);
                int decercicalInt = Convert.ToInt32 (hexString, 16);
                char charAsHex = (char)decercicalInt;

                lBuilder.Append (charAsHex);
            }

            return lBuilder.ToString ();
        }

        /**
         * Create hashcode with temp as input value
         * @param aHashcode
         * @param a_Temp
         * @return
         */
        public static int createHash (int a_Hashcode, string a_Temp)
        {
            int lTempHashCode;

            // -1 marks a fresh hash: the first non-null string contributes only its own
            // GetHashCode, later strings are mixed in by combineHash, and a null string mixes in
            // -1. string.GetHashCode is not guaranteed to match across processes, so the results
            // are only comparable within one run.
            if (a_Hashcode == -1 && a_Temp != null) {
                lTempHashCode = a_Temp.GetHashCode ();
            } else if (a_Temp == null) {
                return combineHash (a_Hashcode, -1);
            } else {
                lTempHashCode = combineHash (a_Hashcode, a_Temp.GetHashCode ());
            }
            return lTempHashCode;
        }

        /// <summary>
        /// Builds a base-21 polynomial over eight 16-bit windows: three from x (shifted by 0, 8 and
        /// 16 bits), then five from y (shifted by 0, 8, 16, 24 and 32 bits, the last always 0).
        /// Overflow wraps in the default unchecked context. Example: combineHash(1, 0) is 21 to the
        /// 7th power, 1801088541.
        /// </summary>
        public static int combineHash (int x, int y)
        {
            int lHash = 0;
            for (int i = 7; i >= 0; i--) {
                // 8 bytes following fixed length ==> no difference
                if (i == 4)
                    x = y;
                // The ushort cast keeps the low 16 bits, so neighbouring windows share a byte; the
                // unsigned shift keeps a set sign bit from spreading.
                lHash = lHash * 21 + ((ushort)x);
                x = (int)((uint)x >> 8);
            }
            return lHash;
        }

        public static string replaceFirstOccurrence (string Source, string Find, string Replace)
        {
            // IndexOf(string) compares with the current culture. An empty Find matches at index 0,
            // so Replace is inserted at the start; a Find that is not present returns Source
            // unchanged.
            int index = Source.IndexOf (Find);
            if (index < 0) {
                return Source;
            }
            string result = Source.Remove (index, Find.Length).Insert (index, Replace);

				return result;
        }
    }
}
