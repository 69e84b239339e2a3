// Stands in for the phone's System.Device.Location.GeoPosition<T> (System.Device.dll).
using System;

namespace System.Device.Location
{
    public class GeoPosition<T>
    {
        public GeoPosition() : this(DateTimeOffset.MinValue, default(T)) { }

        public GeoPosition(DateTimeOffset timestamp, T position)
        {
            Timestamp = timestamp;
            Location = position;
        }

        public T Location { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
