// Stand-in for the phone's Windows.Globalization.GeographicRegion (Windows Runtime): the phone's region, from the current culture.
using System.Globalization;

namespace Windows.Globalization
{
    public sealed class GeographicRegion
    {
        public GeographicRegion()
        {
            string name = CultureInfo.CurrentCulture.Name;
            Code = string.IsNullOrEmpty(name) ? "US" : new RegionInfo(name).TwoLetterISORegionName;
        }

        public string Code { get; private set; }
    }
}
