/*
 * Derives lists of navigable country codes from a LicensedRegions model and answers licensing
 * questions through extension methods on ILicenseService. CreateModel deserializes XML text, such
 * as text loaded by GetResourceText, into that model. GetNavigableCountryCodes and
 * GetPartiallyNavigableCountryCodes split the codes into fully and partially navigable ones. The
 * service methods then test codes against the service's own NavigableCountries and
 * PartiallyNavigableCountries lists.
 */
namespace Drive.Utils
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Xml;
    using System.Xml.Serialization;
    using Drive.Services.Interfaces;
    using Drive.Utils.Model;

    public static class LicenseHelper
    {
        public static List<string> GetNavigableCountryCodes(LicensedRegions regions)
        {
            // For example, with regions listing DE and FR (partial) and MCC entries for DE, AT and
            // one with no code, the combined set is DE, FR, AT. Removing FR leaves DE and AT.
            // Codes from MCC entries are never marked partial, so they stay in unless a region
            // marks them partial.
            IEnumerable<string> codes = regions.Regions.SelectMany(region => region.Countries).Select(country => country.ISO3166Code);
            IEnumerable<string> mccCodes = regions.MCCs.Where(mcc => !string.IsNullOrEmpty(mcc.ISO3166Code)).Select(mcc => mcc.ISO3166Code);
            var allCodes = codes.Concat(mccCodes).Distinct();
            
            var partiallyNavigableCountryCodes = GetPartiallyNavigableCountryCodes(regions);
            var fullyNavigableCountryCodes = allCodes.Except(partiallyNavigableCountryCodes).ToList();

            return fullyNavigableCountryCodes;
        }

        public static List<string> GetPartiallyNavigableCountryCodes(LicensedRegions regions)
        {
            // A code is partial if any region marks it so, even if another region lists it as
            // fully navigable.
            var codes = regions.Regions.SelectMany(region => region.Countries).Where(country => country.PartialNavigable).Select(country => country.ISO3166Code);
            return codes.Distinct().ToList();
        }

        public static T CreateModel<T>(string xml) where T : class
        {
            // Null or empty xml returns null without creating a serializer.
            T retval = default(T);
            if (!string.IsNullOrEmpty(xml))
            {
                var serializer = new XmlSerializer(typeof(T));
                // DTD processing is prohibited, so a document containing a DTD makes the reader
                // throw instead of being processed.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                retval = serializer.Deserialize(XmlReader.Create(new StringReader(xml), settings)) as T;
            }
            return retval;
        }

        public static string GetResourceText(string path)
        {
            // The path is resolved as relative or absolute, and the whole resource text is read
            // and returned.
            var resourceInfo = Application.GetResourceStream(new Uri(path, UriKind.RelativeOrAbsolute));

            using (var streamReader = new StreamReader(resourceInfo.Stream))
            {
                string content = streamReader.ReadToEnd();
                return content;
            }
        }

        public static bool IsCountryNavigable(this ILicenseService licenseService, string countryCode)
        {
            var found = licenseService.NavigableCountries.Contains(countryCode);
            return found;
        }

        public static bool IsCountryPartiallyNavigable(this ILicenseService licenseService, string countryCode)
        {
            var found = licenseService.PartiallyNavigableCountries.Contains(countryCode);
            return found;
        }

        public static IEnumerable<string> GetLicensedCountries(this ILicenseService licenseService)
        {
            // Deferred query: it is re-evaluated on each enumeration, and only fully navigable
            // countries are considered.
            var licensedCountries = from countryCode in licenseService.NavigableCountries
                                    where licenseService.IsCountryCodeLicensed(countryCode)
                                    select countryCode;

            return licensedCountries;
        }

        public static bool IsGlobalLicense(this ILicenseService licenseService)
        {
            Func<string, bool> allContained = countryCode => licenseService.IsCountryCodeLicensed(countryCode);
            
            // True only when every code in both lists is licensed; since All is true for an empty
            // list, a service with no countries at all counts as global.
            var isGlobalLicense = licenseService.NavigableCountries.All(allContained) &&
                                   licenseService.PartiallyNavigableCountries.All(allContained);

            return isGlobalLicense;
        }

        /// <summary>
        /// Check whether device is accessible. 
        /// In it is, the regional license service is either deactivated entirely - 
        /// in this case the feature is disabled or the user's MCC is on the whitelist
        /// and their device on the MVNO whitelist.
        /// </summary>
        /// <param name="licenseService"></param>
        /// <returns></returns>
        public static bool IsDeviceAccessible(this ILicenseService licenseService)
        {
            // With the regional-license feature off, every device is accessible; with it on, both
            // the MCC and the device checks must pass.
            var result = !FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.RegionalLicense) ||
                        (licenseService.MccNavigable && licenseService.DeviceLicensed);
            return result;
        }
    }
}
