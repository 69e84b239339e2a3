using System;
using System.Globalization;
using System.IO;


namespace CyvoTro
{
    /// <summary>
    /// Shared helpers (written from the callers: JSONService.fromJSON, LLDataManager's AccountManager, DALVERO's view models).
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
    }
}
