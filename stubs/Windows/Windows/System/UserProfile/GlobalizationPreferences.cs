// Stand-in for the phone's Windows.System.UserProfile.GlobalizationPreferences (Windows Runtime): the user's
// languages, here the current UI culture.
using System.Collections.Generic;
using System.Globalization;

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        public static IReadOnlyList<string> Languages
        {
            get
            {
                string name = CultureInfo.CurrentUICulture.Name;
                return new[] { string.IsNullOrEmpty(name) ? "en-US" : name };
            }
        }
    }
}
