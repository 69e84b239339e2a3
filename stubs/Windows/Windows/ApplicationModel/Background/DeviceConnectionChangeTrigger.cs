// Stand-in for the phone's Windows.ApplicationModel.Background.DeviceConnectionChangeTrigger (Windows Runtime): fires when the named device connects or disconnects.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.ApplicationModel.Background
{
    public sealed class DeviceConnectionChangeTrigger : IBackgroundTrigger
    {
        private DeviceConnectionChangeTrigger(string deviceId)
        {
            DeviceId = deviceId;
        }

        public string DeviceId { get; private set; }

        // No device here keeps a connection up on the app's behalf.
        public bool CanMaintainConnection
        {
            get { return false; }
        }

        public bool MaintainConnection { get; set; }

        public static IAsyncOperation<DeviceConnectionChangeTrigger> FromIdAsync(string deviceId)
        {
            return Task.FromResult(new DeviceConnectionChangeTrigger(deviceId)).AsAsyncOperation();
        }

        public override string ToString()
        {
            return "connection change of " + DeviceId;
        }
    }
}
