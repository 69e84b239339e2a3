/*
 * Contract that pairs a DetermineCountryCode request with a CountryCodeRecieved event and a
 * CurrentCountryCode property holding the result.
 */
using Microsoft.Phone.Info;
using System;

namespace Drive.Services.Interfaces
{
    public interface ICountryCodeService
    {
        event EventHandler CountryCodeRecieved;

        string CurrentCountryCode { get; }
        
        void DetermineCountryCode();
    }
}
