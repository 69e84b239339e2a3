// Stands in for Nokia.SpamFilter.CallLookup.CallLookupEngine, the phone's call lookup: a number's annotation (whose
// number it is) from its directory, here the file that PHONE_CALL_LOOKUP names, one number a line: NUMBER|ANNOTATION,
// e.g. +14255550100|Contoso Pizza. Numbers are compared by their digits; an unknown number has no annotation.
using System;
using System.IO;
using System.Linq;

namespace Nokia.SpamFilter.CallLookup
{
    public sealed class CallLookupEngine
    {
        /// <summary>The annotation of the number, or an empty text; the caller gives no context.</summary>
        public string GetAnnotationForPhoneNumber(string phoneNumber, object context)
        {
            string file = Environment.GetEnvironmentVariable("PHONE_CALL_LOOKUP");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return string.Empty;
            string[] entry = File.ReadAllLines(file).Select(l => l.Split('|')).FirstOrDefault(f => f.Length >= 2 && Digits(f[0]) == Digits(phoneNumber));
            return entry != null ? entry[1].Trim() : string.Empty;
        }

        private static string Digits(string number)
        {
            return new string(number.Where(char.IsDigit).ToArray());
        }
    }
}
