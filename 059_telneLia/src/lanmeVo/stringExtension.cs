using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Data;
using System.Globalization;
using System.Threading;

namespace lanmeVo
{
    /// <summary>
    /// The purpose of this class is to have extension methods for String
    /// </summary>
    public static class stringExtension
    {

        /// <summary>
        /// This method shall be an extension method to all strings in our code, to convert any string to base 64 formatted string
        /// </summary>
        public static string EncodeTo64(this string toEncode)
        {
            // UTF8Encoding here emits no byte-order mark, so the Base64 output covers only the
            // string's own bytes; a null input throws from GetBytes.
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] encodedBytes = encoding.GetBytes(toEncode);
            // Convert to Base 64 encoding
            string toReturn = Convert.ToBase64String(encodedBytes);

            return toReturn;
        }

        /// <summary>
        /// Returns "EN"/"ES" accordingly
        /// </summary>
        /// <returns>Language</returns>
        public static string getPreferredLanguage()
        {
            // Only the first two letters of the culture name are used, so "es-MX" and "es-ES" both
            // count as Spanish; an invariant culture yields an empty name and Substring throws.
            string language = Thread.CurrentThread.CurrentCulture.ToString().Substring(0, 2);
            if (language.ToUpper().Equals("ES"))
            {
                // Any culture other than Spanish falls back to English.
                return "ES";
            }
            else
            {
                return "EN";
            }
        }

        /// <summary>
        /// Returns the double value sent to the function as a string with $ and two decimal places
        /// </summary>
        /// <param name="currencyFormat"></param>
        /// <returns></returns>
        public static string CurrencyFormat(this string currencyFormat)
        {
            double amount = 0.0;
            // The en-US culture is fixed so a period is always read and written as the decimal
            // separator, whatever the phone's culture.
            CultureInfo _culture = new CultureInfo("en-US");

            // A value that fails to parse, including null or empty, leaves amount at 0 and is
            // shown as "$ 0.00".
            double.TryParse(currencyFormat, NumberStyles.Any, _culture, out amount);

            // The second section puts negatives in parentheses without a minus sign: "-12.5"
            // becomes "$ (12.50)".
            string myFormatter = "##0.00;(##0.00)";

            return string.Format(_culture, "$ {0}", amount.ToString(myFormatter, _culture));

        }

        /// <summary>
        /// Returns the double value sent to the function as a string with two decimal places
        /// </summary>
        /// <param name="currencyFormat"></param>
        /// <returns></returns>
        public static string AmountDisplayFormat(this string currencyFormat)
        {
            double amount = 0.0;
            CultureInfo _culture = new CultureInfo("en-US");

            // As in CurrencyFormat, unparsable input becomes 0 and prints as "0.00"; negatives
            // keep a leading minus sign here.
            double.TryParse(currencyFormat, NumberStyles.Any, _culture, out amount);


            return string.Format(_culture, "{0:0.00}", amount);

        }


        /// <summary>
        /// return a formatted date example: (5/12/2013) that is displayed in page controls
        /// in the event that the dataString is blank
        /// return blank.
        /// </summary>
        /// <param name="dateFormat"></param>
        /// <returns></returns>
        public static string DisplayDateFormat(this string dateFormat)
        {
            string formattedDate = "";

            // Null input throws here; only an empty string gets the blank result.
            if (dateFormat.Length == 0)
            {
                return formattedDate;
            }

            DateTime dateTimeValue;
            CultureInfo _culture = new CultureInfo("en-US");


                // The service's own "yyyy-MM-dd-HH:mm" form is tried first, since general parsing
                // does not accept the dash between date and time.
                if (DateTime.TryParseExact(dateFormat, "yyyy-MM-dd-HH:mm",
                                                    _culture, System.Globalization.DateTimeStyles.None,
                                                    out dateTimeValue))
                {

                    // With en-US, "d" gives month/day/year with no padding: "2013-05-12-03:15"
                    // becomes "5/12/2013".
                    formattedDate = string.Format(_culture, "{0:d}", dateTimeValue);

                }
                else
                {
                    try
                    {
                        // ToShortDateString uses the thread's current culture, not en-US, so this
                        // branch can order day and month differently from the exact-format branch.
                        formattedDate = (DateTime.Parse(dateFormat, _culture)).ToShortDateString();
                    }
                    catch (Exception ex)
                    {
                        // An unparsable value is logged and the method returns the empty string
                        // instead of throwing.
                        lanmeVoDebug.WriteLine(ex.ToString());
                    }
                }
            

            return formattedDate;
        }
        /// <summary>
        /// return the date part of a "yyyy-MM-dd-HH:mm" value
        /// </summary>
        /// <param name="dateFormat"></param>
        /// <returns></returns>
        public static DateTime ReturnDisplayDate(this string dateFormat)
        {
            DateTime dateTimeValue;
            CultureInfo _culture = new CultureInfo("en-US");
            if (DateTime.TryParseExact(dateFormat, "yyyy-MM-dd-HH:mm",
                                                _culture, System.Globalization.DateTimeStyles.None,
                                                out dateTimeValue))
            {
                return dateTimeValue.Date;
            }
            // On a failed parse TryParseExact leaves DateTime.MinValue, so bad input returns
            // 1/1/0001 rather than throwing.
            return dateTimeValue.Date;
        }

        /// <summary>
        /// return a formatted date example: (2013-05-12T03:15:00Z) for use in web service calls
        /// </summary>
        /// <param name="selectedDate"></param>
        /// <returns></returns>
        public static string RequiredDateFormat(this string selectedDate)
        {
            CultureInfo _culture = new CultureInfo("en-US");
            // Only the date part of the input is kept; a value that cannot be parsed throws
            // FormatException.
            DateTime date = DateTime.Parse(selectedDate, _culture);



            var day = date.Day;
            var month = date.Month;
            var year = date.Year;
            DateTime utcNow = DateTime.UtcNow;
            // The current UTC hour is used in 24-hour form, so the time sent is the real UTC time.
            var hour = utcNow.Hour;
            var minute = utcNow.Minute;
            var second = utcNow.Second;


            // DateTimeKind is Unspecified, so the "Z" suffix is added as text and not derived from
            // the value.
            DateTime dateAtUtcTime = new DateTime(year, month, day, hour, minute, second);

            // "s" is the sortable pattern, so with the suffix the result looks like
            // "2013-05-12T03:15:00Z".
            string s = String.Format("{0:s}Z", dateAtUtcTime);

            return s;
        }



        /// <summary>
        /// return a formatted date example: (2013-05-12) for use in web service calls
        /// </summary>
        /// <param name="ScheduledDate"></param>
        /// <returns></returns>
        public static string ScheduledPayDateFormat(this string ScheduledDate)
        {
            CultureInfo _culture = new CultureInfo("en-US");
            // Any time of day in the input is dropped; input that cannot be parsed throws
            // FormatException.
            DateTime date = DateTime.Parse(ScheduledDate, _culture);

            var day = date.Day;
            var month = date.Month;
            var year = date.Year;
            

            DateTime dateOnly = new DateTime(year, month, day);

            // The custom pattern is culture-independent in its digits and separators, giving e.g.
            // "2013-05-12".
            string s = String.Format("{0:yyyy-MM-dd}", dateOnly);

            return s;
        }

        /// <summary>
        /// this function is to mask values with * char 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string LastFourMaskedChar(this string value)
        {
            string maskedValue = "";

            // Only the last four characters survive: "5551234567" becomes "****4567". A value of
            // four characters or fewer is appended whole after the stars, and null throws.
            if (value.Length > 4)
                maskedValue = string.Format("****{0}", value.Substring(value.Length - 4));
            else
                maskedValue = string.Format("****{0}", value);

            return maskedValue;
        }



        /// <summary>
        /// Method to convert unicode escape characters (\u0027, \u005C etc) to their representative characters.
        /// </summary>
        /// <param name="toUnicodeEscapesString"></param>
        /// <returns></returns>
        public static String convertUniCodeEscapes(this String toUnicodeEscapesString)
        {
            char[] aChars = toUnicodeEscapesString.ToCharArray();
            // The output never grows longer than the input, because each escape shrinks to one
            // character, so x stays within this buffer.
            char[] aNewChars = new char[aChars.Length];
            int x = 0;
            for (int y = 0, yMax = aChars.Length; y < yMax; y++)
            {
                char aChar = aChars[y];
                if (aChar == '\\')
                {
                    // A backslash at the very end of the input reads past the array and throws
                    // IndexOutOfRangeException.
                    aChar = aChars[++y];
                    // A backslash followed by any other character keeps only that character, so
                    // "\\\\" turns into one backslash and "\\n" turns into "n", not a newline.
                    if (aChar == 'u')
                    {
                        // Read the xxxx 
                        int value = 0;
                        // Exactly four hex digits are consumed. A non-hex character is skipped
                        // without shifting the value, and an escape cut short at the end of the
                        // input throws.
                        for (int i = 0; i < 4; i++)
                        {
                            aChar = aChars[++y];
                            if (aChar >= '0' && aChar <= '9')
                                value = (value << 4) + (int)aChar - 48;
                            else if (aChar >= 'a' && aChar <= 'f')
                                value = (value << 4) + 10 + (int)aChar - 97;
                            else if (aChar >= 'A' && aChar <= 'F')
                                value = (value << 4) + 10 + (int)aChar - 65;
                        }
                        aNewChars[x++] = (char)value;
                    }
                    else
                    {
                        aNewChars[x++] = aChar;
                    }
                }
                else
                {
                    aNewChars[x++] = aChar;
                }
            }

            return new String(aNewChars, 0, x);
        }


        /// <summary>
        /// Method to decode characters accented in Spanish.
        /// </summary>
        /// <param name="decodingString"></param>
        /// <returns></returns>
        public static string decodeSpanishEntities(this string decodingString)
        {
            // Replacements are case-sensitive, which is why the upper and lower case entities are
            // listed separately; other entities are left untouched.
            decodingString = decodingString.Replace("&Aacute;", "Á");
            decodingString = decodingString.Replace("&aacute;", "á");

            decodingString = decodingString.Replace("&Eacute;", "É");
            decodingString = decodingString.Replace("&eacute;", "é");

            decodingString = decodingString.Replace("&Iacute;", "Í");
            decodingString = decodingString.Replace("&iacute;", "í");

            decodingString = decodingString.Replace("&Oacute;", "Ó");
            decodingString = decodingString.Replace("&oacute;", "ó");

            decodingString = decodingString.Replace("&Uacute;", "Ú");
            decodingString = decodingString.Replace("&uacute;", "ú");

            decodingString = decodingString.Replace("&Ntilde;", "Ñ");
            decodingString = decodingString.Replace("&ntilde;", "ñ");

            decodingString = decodingString.Replace("&Uuml;", "Ü");
            decodingString = decodingString.Replace("&uuml;", "ü");

            decodingString = decodingString.Replace("&ordf;", "ª");
            decodingString = decodingString.Replace("&ordm;", "º");

            decodingString = decodingString.Replace("&iexcl;", "¡");
            decodingString = decodingString.Replace("&iquest;", "¿");

            return decodingString;
        }

        /// <summary>
        /// Method to convert HTML char entities for less than and greater than signs (&lt;, &gt;) to their respective characters.
        /// </summary>
        /// <param name="decodedString"></param>
        /// <returns></returns>
        public static string decodeHtmlAngleBrackets(this string decodedString)
        {
            // HtmlDecode decodes every entity, not only &lt; and &gt;.
            decodedString = System.Net.HttpUtility.HtmlDecode(decodedString);

            return decodedString;
        }

        /// <summary>
        /// Method to convert HTML char entities for ampersand sign (&amp;) to their respective character.
        /// </summary>
        /// <param name="decodedString"></param>
        /// <returns></returns>
        public static string decodeAmpersandOnly(this string decodedString)
        {
            // Only &amp; is replaced, and only one level: "&amp;amp;" becomes "&amp;".
            decodedString = decodedString.Replace("&amp;", "&");

            return decodedString;
        }
        /// <summary>
        /// Method to collapse line breaks, tabs and other whitespace chars. Replaces all multiple-whitespace chars with single whitespace char.
        /// Example : "This is   a      \n mess" becomes "This is a mess"
        /// </summary>
        /// <param name="decodedString"></param>
        /// <returns></returns>
        public static string collapseWhitespace(this string decodedString)
        {
            StringBuilder cleanedUpString = new StringBuilder(decodedString.Length);

            int len = decodedString.Length;
            char[] chars = decodedString.ToCharArray();

            // This starts true so that whitespace at the start of the string is dropped rather
            // than turned into a space.
            bool isMultiWhitespace = true;

            for (int x = 0; x < len; x++)
            {

                char ch = chars[x];

                // Clean possible multiple whitespace characters
                if (ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r')
                {
                    if (!isMultiWhitespace)
                    {
                        // A single space stands for a whole run of spaces, tabs and line breaks.
                        // Other Unicode whitespace such as a non-breaking space is kept.
                        cleanedUpString.Append(" ");
                    }

                    int y = x + 1;
                    for (; y < len; y++)
                    {
                        ch = chars[y];
                        if (ch != ' ' && ch != '\t' && ch != '\n' && ch != '\r')
                        {
                            // x moves to just before the next non-whitespace character, and the
                            // loop's x++ then lands on it.
                            x = y - 1;
                            break;
                        }
                    }

                    // Trailing whitespace is dropped entirely, so no space is added at the end.
                    if (y == len)
                    {
                        break;
                    }

                    continue;
                }
                cleanedUpString.Append(ch);

                isMultiWhitespace = false;
            }

            return cleanedUpString.ToString();
        }


        /// <summary>
        /// Method to replace XML Nodes with whitespaces
        /// Example : "This is <children>a mess</children>" to "This is a mess".
        /// </summary>
        /// <param name="decodedString"></param>
        /// <returns></returns>
        public static string removeXMLNode(this string decodedString)
        {
            StringBuilder cleanedUpString = new StringBuilder(decodedString.Length);
            // Splitting on '<' leaves each piece as "tag>text"; text that appears before the first
            // '<' forms a piece with no '>'.
            string[] seperatinParts = decodedString.Split(new char[] { '<' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string perItem in seperatinParts)
            {
                // Text after the '>' is kept only if it is not empty, so one-letter text such as
                // "<b>a</b>" is kept. A piece with no '>' has IndexOf -1 and is kept whole.
                if (perItem.Length > perItem.IndexOf(">") + 1)
                {
                    if (cleanedUpString.Length == 0)
                    {
                        cleanedUpString.Append(perItem.Substring(perItem.IndexOf(">") + 1));
                    }
                    else
                    {
                        // Pieces after the first are joined with a single space, which is how
                        // "This is <children>a mess</children>" becomes "This is a mess".
                        cleanedUpString.Append(string.Format(" {0}", perItem.Substring(perItem.IndexOf(">") + 1)));
                    }
                }

            }

            return cleanedUpString.ToString();
        }

        /// <summary>
        /// Method to just remove the formatted values from the CTN String (10 Digit CTN)
        /// </summary>
        /// <param name="ctnString">CTN in if returned from cache data/SSO-CAS-WS should be Formatted 10 digit number</param>
        /// <returns></returns>
        public static string removeCtnFormating(this string ctnString)
        {
            // Only spaces, parentheses and dashes are removed; dots and a leading "+" stay.
            string unformattedCtn = ctnString.Replace(" ", "");
            unformattedCtn = unformattedCtn.Replace("(", "");
            unformattedCtn = unformattedCtn.Replace(")", "");
            unformattedCtn = unformattedCtn.Replace("-", "");


            return unformattedCtn;
        }

        /// <summary>
        /// Method to check if the CTN(10 digit no) is wireless or not (assumes that the input CTN can be formatted in any fasion
        /// i.e can contain - or () or space)
        /// </summary>
        /// <param name="ctnString">CTN in if returned from cache data/SSO-CAS-WS should be Formatted 10 digit number</param>
        /// <returns></returns>
        public static bool IsWirelessCTN(this string ctnString)
        {
            string unformattedCtn = removeCtnFormating(ctnString);

            double wirelessNumber;
            // This only tests that the stripped value parses as a double. Length is not checked,
            // and values such as "1e5" or "12.5" also return true.
            if (double.TryParse(unformattedCtn, out wirelessNumber))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Method to format a numeric CTN as (###) ###-####; other values are returned unchanged
        /// </summary>
        /// <param name="ctnString"></param>
        public static string FormattedCtn(this string ctnString)
        {

            long birthDayPhoneNo = 0;
            // Only values that parse as a long are reformatted: "5551234567" becomes "(555)
            // 123-4567". A number with more than ten digits puts the extra digits inside the
            // parentheses, and an already formatted value comes back unchanged.
            if (Int64.TryParse(ctnString, out birthDayPhoneNo))
                return String.Format("{0:(###) ###-####}", birthDayPhoneNo);

            return ctnString;
        }
    }
}
