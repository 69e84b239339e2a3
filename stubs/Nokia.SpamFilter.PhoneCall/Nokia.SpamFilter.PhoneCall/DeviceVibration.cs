// Stands in for the native Nokia.SpamFilter.PhoneCall.DeviceVibration: the phone's vibrator, for a duration at an
// intensity. The host prints the vibration (as the phone's VibrateController does; it has no intensity).
using PhoneHostRuntime;

namespace Nokia.SpamFilter.PhoneCall
{
    public sealed class DeviceVibration
    {
        private static readonly DeviceVibration instance = new DeviceVibration();

        public static DeviceVibration Instance()
        {
            return instance;
        }

        public void Vibrate(int milliseconds, int intensity)
        {
            HostRecords.Add("vibrate", milliseconds + " ms");
        }
    }
}
