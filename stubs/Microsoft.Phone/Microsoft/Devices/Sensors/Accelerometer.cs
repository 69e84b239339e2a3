// Stands in for the phone's Microsoft.Devices.Sensors.Accelerometer (Microsoft.Phone.dll): the host has no
// sensor, so a started accelerometer gives no readings.
using System;

namespace Microsoft.Devices.Sensors
{
    public sealed class Accelerometer : IDisposable
    {
        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
