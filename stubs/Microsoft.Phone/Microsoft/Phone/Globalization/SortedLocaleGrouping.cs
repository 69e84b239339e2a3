// Stands in for the phone's Microsoft.Phone.Globalization.SortedLocaleGrouping (Microsoft.Phone.dll): the
// alphabetic grouping of a list: "#" for digits, one group per letter a-z (accents set aside), and "…" for
// everything else.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Microsoft.Phone.Globalization
{
    public class SortedLocaleGrouping
    {
        private readonly List<string> groupDisplayNames = new List<string>();

        public SortedLocaleGrouping(CultureInfo culture)
        {
            Culture = culture;
            groupDisplayNames.Add("#");
            for (char c = 'a'; c <= 'z'; c++)
            {
                groupDisplayNames.Add(c.ToString());
            }
            groupDisplayNames.Add("\u2026");
        }

        public CultureInfo Culture { get; private set; }

        public IList<string> GroupDisplayNames
        {
            get { return groupDisplayNames; }
        }

        public int GetGroupIndex(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return groupDisplayNames.Count - 1;
            }
            char first = value.Normalize(NormalizationForm.FormD)[0];
            if (char.IsDigit(first))
            {
                return 0;
            }
            char letter = char.ToLowerInvariant(first);
            if (letter >= 'a' && letter <= 'z')
            {
                return 1 + (letter - 'a');
            }
            return groupDisplayNames.Count - 1;
        }
    }
}
