// Stands in for the phone's Microsoft.Devices.VibrateController (Microsoft.Phone.dll): a vibration is
// recorded for the host to print.
using System;
using PhoneHostRuntime;

namespace Microsoft.Devices
{
    public sealed class VibrateController
    {
        private static readonly VibrateController defaultController = new VibrateController();

        private VibrateController()
        {
        }

        public static VibrateController Default
        {
            get { return defaultController; }
        }

        public void Start(TimeSpan duration)
        {
            HostRecords.Add("vibrate", duration.TotalMilliseconds + " ms");
        }

        public void Stop()
        {
        }
    }
}
