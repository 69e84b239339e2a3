// Stand-in for the phone's Windows.Devices.Sensors.SimpleOrientationSensor (Windows Runtime): there is no
// orientation sensor here, so GetDefault answers null as the phone does without one.
using Windows.Foundation;

namespace Windows.Devices.Sensors
{
    public sealed class SimpleOrientationSensor
    {
        private SimpleOrientationSensor()
        {
        }

        public static SimpleOrientationSensor GetDefault()
        {
            return null;
        }

        public event TypedEventHandler<SimpleOrientationSensor, SimpleOrientationSensorOrientationChangedEventArgs> OrientationChanged;

        public SimpleOrientation GetCurrentOrientation()
        {
            return SimpleOrientation.NotRotated;
        }
    }
}
