using System;
using System.Linq;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Services
{
    /// <summary>
    /// The country the phone is in: that of the place at the phone's position.
    /// </summary>
    public class CountryCodeService : ICountryCodeService
    {
        private readonly IServiceFactory services;

        public event EventHandler CountryCodeRecieved;

        public CountryCodeService(IServiceFactory services)
        {
            this.services = services;
        }

        public string CurrentCountryCode { get; private set; }

        public async void DetermineCountryCode()
        {
            var position = await services.Positioning.GetPositionAsync();
            var result = await services.CreateReverseGeoCoder().ReverseGeoCode(position, ReverseGeocodingMode.OfflineOnline);
            if (result == null || result.Destination == null || result.Destination.Address == null)
                return;
            CurrentCountryCode = result.Destination.Address.CountryCode;
            if (CountryCodeRecieved != null) CountryCodeRecieved(this, EventArgs.Empty);
        }
    }
}
