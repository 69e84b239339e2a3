// Stand-in for the phone's Windows.Devices.Geolocation.Geocoordinate (Windows Runtime).
using System;

namespace Windows.Devices.Geolocation
{
    public sealed class Geocoordinate
    {
        internal Geocoordinate(double latitude, double longitude, double accuracy, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Accuracy = accuracy;
            Timestamp = timestamp;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public double Accuracy { get; private set; }

        public DateTimeOffset Timestamp { get; private set; }
    }
}
