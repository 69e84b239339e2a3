/*
 * Exposes the app's territory, language and culture objects; the availability provider puts
 * Territory (lower-cased) and Language into its query strings.
 */
using System.Globalization;

namespace CareUI.ContentProvider.Providers.Interfaces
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
