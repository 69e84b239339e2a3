// Stands in for the phone's Microsoft.Devices.Sensors.AccelerometerFailedException (Microsoft.Phone.dll).
using System;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerFailedException : Exception
    {
        public AccelerometerFailedException(string message)
            : base(message)
        {
        }
    }
}
