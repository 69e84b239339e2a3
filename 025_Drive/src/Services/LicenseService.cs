using System;
using System.Collections.Generic;
using System.Linq;
using Drive.Services.Interfaces;
using Drive.Utils;
using Drive.Utils.Model;
using Microsoft.Phone.Info;

namespace Drive.Services
{
    /// <summary>
    /// The regional navigation licence. The app ships which countries each region holds and which MCCs
    /// belong to them (LicensedRegions.xml) and its licences (Licenses.xml: for a maker's devices and
    /// networks, the regions they may navigate). The device is licensed when a licence names its maker
    /// or model and the MCC of its network; the MCC is navigable when its country is.
    /// </summary>
    public class LicenseService : ILicenseService
    {
        private const string RegionsFile = "/Drive;component/Assets/Extras/LicensedRegions.xml";
        private const string LicensesFile = "/Drive;component/Assets/Extras/Licenses.xml";
        private readonly IMccStorage mccStorage;
        private readonly LicensedRegions regions;
        private readonly Licenses licenses;

        public LicenseService(IMccStorage mccStorage)
        {
            this.mccStorage = mccStorage;
            regions = LicenseHelper.CreateModel<LicensedRegions>(LicenseHelper.GetResourceText(RegionsFile)) ?? new LicensedRegions { Regions = new List<Region>(), MCCs = new List<Mcc>() };
            licenses = LicenseHelper.CreateModel<Licenses>(LicenseHelper.GetResourceText(LicensesFile)) ?? new Licenses();
            NavigableCountries = LicenseHelper.GetNavigableCountryCodes(regions);
            PartiallyNavigableCountries = LicenseHelper.GetPartiallyNavigableCountryCodes(regions);
        }

        public IEnumerable<string> NavigableCountries { get; private set; }
        public IEnumerable<string> PartiallyNavigableCountries { get; private set; }

        /// <summary>The licence of this device on its current network, or null.</summary>
        private License License
        {
            get
            {
                int? mcc = mccStorage.Mcc;
                if (!mcc.HasValue) return null;
                return licenses.FirstOrDefault(l => Matches(l.Manufacturer, DeviceStatus.DeviceManufacturer) || List(l.Device).Any(d => Matches(d, DeviceStatus.DeviceName)))
                    is License license && (List(license.MCC).Contains(mcc.Value.ToString()) || List(license.MCC).Contains("*")) ? license : null;
            }
        }

        public bool DeviceLicensed { get { return License != null; } }

        public bool MccNavigable
        {
            get
            {
                int? mcc = mccStorage.Mcc;
                var entry = mcc.HasValue ? regions.MCCs.FirstOrDefault(m => m.Code == mcc.Value) : null;
                return entry != null && (NavigableCountries.Contains(entry.ISO3166Code) || PartiallyNavigableCountries.Contains(entry.ISO3166Code));
            }
        }

        public string LicenseId { get { var license = License; return license != null ? license.LicenseId : null; } }

        /// <summary>A country is licensed when it is in a region of the device's licence.</summary>
        public bool IsCountryCodeLicensed(string countryCode)
        {
            var license = License;
            if (license == null || string.IsNullOrEmpty(countryCode)) return false;
            var licensed = List(license.LicensedRegions);
            return regions.Regions.Where(r => licensed.Contains(r.Id)).SelectMany(r => r.Countries).Any(c => c.ISO3166Code == countryCode);
        }

        private static List<string> List(string text)
        {
            return (text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static bool Matches(string pattern, string value)
        {
            return !string.IsNullOrEmpty(pattern) && string.Equals(pattern, value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
