/*
 * Read-only view of the current territory, language code, UI culture, formatting culture and
 * region.
 */
#region Using Directives

#region Using System
using System.Globalization;
#endregion
#endregion

namespace OnboardingTileScheduledTask.Tools
{
    public interface IApplicationCulture
    {
        string Territory { get; }

        string Language { get; }

        CultureInfo UICulture { get; }

        CultureInfo Culture { get; }

        RegionInfo Region { get; }

    }
}
