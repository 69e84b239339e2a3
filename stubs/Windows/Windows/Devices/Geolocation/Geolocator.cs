// Stand-in for the phone's Windows.Devices.Geolocation.Geolocator (Windows Runtime): the phone's position, a fixed plain fact here.
// It is the PHONE_LOCATION environment variable ("latitude,longitude", invariant culture) when set,
// else 60.1699,24.9384. Setting PHONE_LOCATION to "off" is a phone with location turned off.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Devices.Geolocation
{
    public sealed class Geolocator
    {
        private TypedEventHandler<Geolocator, PositionChangedEventArgs> _positionChanged;

        public PositionAccuracy DesiredAccuracy { get; set; }

        public double MovementThreshold { get; set; }

        public PositionStatus LocationStatus
        {
            get { return Fixed() == null ? PositionStatus.Disabled : PositionStatus.Ready; }
        }

        // The position is reported once to a new handler; a fixed position never moves after that.
        public event TypedEventHandler<Geolocator, PositionChangedEventArgs> PositionChanged
        {
            add
            {
                _positionChanged += value;
                Geoposition position = Fixed();
                if (position != null)
                {
                    Task.Run(() => value(this, new PositionChangedEventArgs(position)));
                }
            }
            remove
            {
                _positionChanged -= value;
            }
        }

        public IAsyncOperation<Geoposition> GetGeopositionAsync()
        {
            return Task.Run(() =>
            {
                Geoposition position = Fixed();
                if (position == null)
                {
                    throw new UnauthorizedAccessException("Location is turned off.");
                }
                return position;
            }).AsAsyncOperation();
        }

        public IAsyncOperation<Geoposition> GetGeopositionAsync(TimeSpan maximumAge, TimeSpan timeout)
        {
            return GetGeopositionAsync();
        }

        private Geoposition Fixed()
        {
            string text = Environment.GetEnvironmentVariable("PHONE_LOCATION");
            if (string.IsNullOrEmpty(text))
            {
                text = "60.1699,24.9384";
            }
            if (text == "off")
            {
                return null;
            }
            string[] parts = text.Split(',');
            double accuracy = DesiredAccuracy == PositionAccuracy.High ? 10 : 100;
            return new Geoposition(new Geocoordinate(
                double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture),
                accuracy,
                DateTimeOffset.Now));
        }
    }
}
