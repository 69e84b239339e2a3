using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;


namespace CyvoTro
{
    /// <summary>
    /// Shared helpers (written from the callers: JSONService.fromJSON, LLDataManager's managers, DALVERO's view models, FamilyMap's pages).
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The text written as UTF-8 into a stream rewound to its start, ready for a JSON reader;
        /// null for a null or empty text.
        /// </summary>
        public static MemoryStream GetMemoryStreamFromString(string s)
        {
            if (s == null || s.Length == 0)
                return null;
            var ms = new MemoryStream();
            var sw = new StreamWriter(ms);
            sw.Write(s);
            sw.Flush();
            ms.Position = 0;
            return ms;
        }

        /// <summary>Whether the phone shows times on the 24-hour clock (its culture's short time pattern).</summary>
        public static bool Is24HourFormat
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H"); }
        }

        /// <summary>The history group heading for the day that lies daysAgo days back: Today, Yesterday, else its weekday's name.</summary>
        public static string GetHistoryDay(int daysAgo)
        {
            if (daysAgo == 0)
                return "Today";
            if (daysAgo == 1)
                return "Yesterday";
            return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DateTime.Now.AddDays(-daysAgo).DayOfWeek);
        }

        /// <summary>Orders two rows by their comparable text, case-insensitively in the phone's culture; null sorts first.</summary>
        public static int ComapareItemModel(ILLComparableModel first, ILLComparableModel second)
        {
            return String.Compare(first.getComparableProperty(), second.getComparableProperty(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>Whether the file is in the folder.</summary>
        public static bool FileExistsAtPath(string folderPath, string fileName)
        {
            return File.Exists(Path.Combine(folderPath, fileName));
        }

        /// <summary>The JSON API's address for version 1 in the service's base-URL document: { "v1" : { "json" : URL } }.</summary>
        public static string getV1JsonUrl(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return doc.RootElement.GetProperty("v1").GetProperty("json").GetString();
        }

        /// <summary>The first text value of the key anywhere in the JSON (e.g. the sign-in's "locale"); null when there is none.</summary>
        public static string getValueForKey(string json, string key)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement found = Find(doc.RootElement, key);
                return found.ValueKind == JsonValueKind.String ? found.GetString() : null;
            }
        }

        /// <summary>The sign-in answer's session id as the member text "sessionId":[...], which braces make a TAuthToken.</summary>
        public static string getSessionIdJson(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement found = Find(doc.RootElement, "sessionId");
                return found.ValueKind == JsonValueKind.Undefined ? "" : "\"sessionId\":" + found.GetRawText();
            }
        }

        private static JsonElement Find(JsonElement element, string key)
        {
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (property.Name == key) return property.Value;
                    JsonElement inner = Find(property.Value, key);
                    if (inner.ValueKind != JsonValueKind.Undefined) return inner;
                }
            }
            else if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in element.EnumerateArray())
                {
                    JsonElement inner = Find(item, key);
                    if (inner.ValueKind != JsonValueKind.Undefined) return inner;
                }
            }
            return default(JsonElement);
        }

        /// <summary>A ten-digit number as "(425) 555-0100" (withParentheses) or "425-555-0100"; other text as it is.</summary>
        public static string FormatPhoneNumber(string phone, bool withParentheses)
        {
            string digits = phone == null ? null : Regex.Replace(phone, "[^0-9]", "");
            if (digits == null || digits.Length != 10)
                return phone;
            return withParentheses
                ? "(" + digits.Substring(0, 3) + ") " + digits.Substring(3, 3) + "-" + digits.Substring(6)
                : digits.Substring(0, 3) + "-" + digits.Substring(3, 3) + "-" + digits.Substring(6);
        }

        public static string formatPhone(string phone)
        {
            return FormatPhoneNumber(phone, true);
        }

        /// <summary>A member's first name: the name up to its first space.</summary>
        public static string SplitName(string name)
        {
            if (name == null)
                return null;
            name = name.Trim();
            int space = name.IndexOf(' ');
            return space < 0 ? name : name.Substring(0, space);
        }

        public static string TrimString(string text)
        {
            return text == null ? "" : text.Trim();
        }

        /// <summary>A password of at least minLength characters, none of them blank.</summary>
        public static bool IsValidPassword(string password, int minLength)
        {
            return password != null && password.Length >= minLength && !Regex.IsMatch(password, "\\s");
        }

        public static bool isEmail(string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), "^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$");
        }

        public static double DateTimeToUnixTimestamp(DateTime time)
        {
            return (time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>The history heading of the last seven days' day that falls on this weekday (Today, Yesterday, else its name).</summary>
        public static string GetComparitiveDayOfWeek(DayOfWeek day)
        {
            return GetHistoryDay(((int)DateTime.Now.DayOfWeek - (int)day + 7) % 7);
        }

        public static string getStringFromEnum(Enum value)
        {
            return value.ToString();
        }

        /// <summary>When a member was located, as the time of day alone or with its day: "today at 3:05pm",
        /// "yesterday at 3:05pm", else "on Monday at 3:05pm" (15:05 on a 24-hour phone).</summary>
        public static string GetHistoryLocateTime(DateTime time, DateTime now, bool timeOnly)
        {
            string clock = time.ToString(Is24HourFormat ? "H:mm" : "h:mmtt", CultureInfo.InvariantCulture).ToLower();
            if (timeOnly)
                return clock;
            int daysAgo = (now.Date - time.Date).Days;
            string day = daysAgo == 0 ? "today" : daysAgo == 1 ? "yesterday" : "on " + time.DayOfWeek;
            return day + " at " + clock;
        }

        public static string GetHistoryLocateTime(DateTime time, DateTime now)
        {
            return GetHistoryLocateTime(time, now, false);
        }

        public static string GetHistoryLocateTime(DateTime time, bool timeOnly)
        {
            return GetHistoryLocateTime(time, DateTime.Now, timeOnly);
        }
    }
}
