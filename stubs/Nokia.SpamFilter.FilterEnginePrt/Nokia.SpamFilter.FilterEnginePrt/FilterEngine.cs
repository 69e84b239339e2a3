// Stands in for the native Nokia.SpamFilter.FilterEnginePrt.FilterEngine: the filter engine's number origin lookup.
// Its database is the file that PHONE_NUMBER_ORIGINS names, one prefix a line: PREFIX|LOCATION|CARRIER, e.g.
// 1381234|北京|中国移动 (a mobile number block) or 010|北京| (an area code; a fixed line has no carrier). A number is
// taken as its digits without the country code (+86, 0086, 86); the longest prefix that starts it gives its origin.
using System;
using System.IO;
using System.Linq;

namespace Nokia.SpamFilter.FilterEnginePrt
{
    public sealed class FilterEngine
    {
        private static readonly FilterEngine instance = new FilterEngine();

        public static FilterEngine Instance()
        {
            return instance;
        }

        /// <summary>The number's location, or with carrier its carrier; empty when the database has no prefix of it.</summary>
        public string GetPhoneNumberInfo(string phoneNumber, bool carrier)
        {
            string file = Environment.GetEnvironmentVariable("PHONE_NUMBER_ORIGINS");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return string.Empty;
            string number = new string(phoneNumber.Where(char.IsDigit).ToArray());
            bool international = number.StartsWith("0086") || (number.StartsWith("86") && number.Length > 11);
            if (international) number = number.Substring(number.StartsWith("0086") ? 4 : 2);
            // Without its country code a fixed line takes the trunk prefix 0 of its area code; a mobile is 11 digits from 1.
            if (international && !(number.Length == 11 && number.StartsWith("1"))) number = "0" + number;
            string[] origin = File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f.Length >= 2 && f[0].Trim().Length > 0 && number.StartsWith(f[0].Trim()))
                .OrderByDescending(f => f[0].Trim().Length).FirstOrDefault();
            if (origin == null) return string.Empty;
            return carrier ? (origin.Length > 2 ? origin[2].Trim() : string.Empty) : origin[1].Trim();
        }
    }
}
