// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattReadResult (Windows Runtime).
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public sealed class GattReadResult
    {
        internal GattReadResult(GattCommunicationStatus status, IBuffer value)
        {
            Status = status;
            Value = value;
        }

        public GattCommunicationStatus Status { get; private set; }
        public IBuffer Value { get; private set; }
    }
}
