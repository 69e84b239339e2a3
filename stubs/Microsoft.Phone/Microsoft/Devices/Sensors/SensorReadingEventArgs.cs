// Stands in for the phone's Microsoft.Devices.Sensors.SensorReadingEventArgs<T> (Microsoft.Phone.dll).
using System;

namespace Microsoft.Devices.Sensors
{
    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; set; }
    }
}
