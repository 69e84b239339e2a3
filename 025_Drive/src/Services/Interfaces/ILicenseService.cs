/*
 * Contract for navigation licensing: device and Mcc flags, a license id, lists of fully and
 * partially navigable countries, and a per-country check.
 */
using System.Collections.Generic;

namespace Drive.Services.Interfaces
{
    public interface ILicenseService
    {
        bool DeviceLicensed { get; }
        bool MccNavigable { get; }
        string LicenseId { get; }
        IEnumerable<string> NavigableCountries { get; }
        IEnumerable<string> PartiallyNavigableCountries { get; }

        bool IsCountryCodeLicensed (string countryCode);
    }
}
