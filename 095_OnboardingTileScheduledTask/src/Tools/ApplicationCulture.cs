/*
 * Captures the device's current region and UI culture once, at construction, and exposes them as
 * read-only values through IApplicationCulture.
 */
#region Using Directives

#region Using System
using System.Globalization;
#endregion
#endregion

namespace OnboardingTileScheduledTask.Tools
{
    public class ApplicationCulture : IApplicationCulture
    {
        public ApplicationCulture()
        {
            // Territory ends up as the upper-case two-letter region code, so us becomes US, while
            // Language stays lower-case.
            Territory = RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLowerInvariant();
            Territory = Territory.ToUpper();
            Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
            UICulture = CultureInfo.CurrentUICulture;
            Culture = CultureInfo.CurrentCulture;
            Region = RegionInfo.CurrentRegion;
        }

        public string Territory { get; private set; }

        public string Language { get; private set; }

        public CultureInfo UICulture { get; private set; }

        public CultureInfo Culture { get; private set; }

        public RegionInfo Region { get; private set; }
    }
}
