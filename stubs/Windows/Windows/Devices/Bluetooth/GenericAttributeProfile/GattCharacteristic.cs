// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattCharacteristic (Windows Runtime):
// one value of an accessory. No accessory is in reach here, so reads and writes answer Unreachable.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public sealed class GattCharacteristic
    {
        internal GattCharacteristic(Guid uuid)
        {
            Uuid = uuid;
        }

        public Guid Uuid { get; private set; }

        public GattProtectionLevel ProtectionLevel { get; set; }

        public IAsyncOperation<GattReadResult> ReadValueAsync()
        {
            return Task.FromResult(new GattReadResult(GattCommunicationStatus.Unreachable, null)).AsAsyncOperation();
        }

        public IAsyncOperation<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
        {
            return Task.FromResult(GattCommunicationStatus.Unreachable).AsAsyncOperation();
        }

        public IAsyncOperation<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            return Task.FromResult(GattCommunicationStatus.Unreachable).AsAsyncOperation();
        }
    }
}
