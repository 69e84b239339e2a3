// Stands in for the phone's Microsoft.Devices.Sensors.AccelerometerReading (Microsoft.Phone.dll).
using Microsoft.Xna.Framework;

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; set; }
    }
}
