using System.Globalization;

namespace Drive.Utils
{
    /// <summary>
    /// Country names from ISO 3166 codes (two or three letters), in the phone's language.
    /// </summary>
    public static class CountryHelper
    {
        public static string GetCountryByCountryCode(string countryCode)
        {
            if (string.IsNullOrEmpty(countryCode))
                return countryCode;
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                RegionInfo region;
                try { region = new RegionInfo(culture.Name); }
                catch (System.ArgumentException) { continue; }
                if (string.Equals(region.TwoLetterISORegionName, countryCode, System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(region.ThreeLetterISORegionName, countryCode, System.StringComparison.OrdinalIgnoreCase))
                    return region.DisplayName;
            }
            return countryCode;
        }
    }
}
