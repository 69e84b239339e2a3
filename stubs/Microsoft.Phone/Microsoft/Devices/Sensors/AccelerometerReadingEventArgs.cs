// Stands in for the phone's Microsoft.Devices.Sensors.AccelerometerReadingEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReadingEventArgs : EventArgs
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
