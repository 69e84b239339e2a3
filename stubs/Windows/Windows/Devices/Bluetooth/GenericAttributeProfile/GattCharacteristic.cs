// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattCharacteristic (Windows Runtime):
// one value of an accessory. No accessory is in reach here, so reads and writes answer Unreachable, except for a
// characteristic of an accessory that a caller supplies: it keeps its value, and each write is recorded (WindowsRecords)
// to print.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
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

        private readonly bool inReach;

        /// <summary>A characteristic of an accessory that a caller supplies, with its value.</summary>
        public GattCharacteristic(Guid uuid, byte[] value) : this(uuid)
        {
            inReach = true;
            Value = value ?? new byte[0];
        }

        public Guid Uuid { get; private set; }

        /// <summary>The value of a supplied characteristic.</summary>
        public byte[] Value { get; private set; }

        public GattProtectionLevel ProtectionLevel { get; set; }

        public IAsyncOperation<GattReadResult> ReadValueAsync()
        {
            GattReadResult result = inReach ? new GattReadResult(GattCommunicationStatus.Success, Value.AsBuffer()) : new GattReadResult(GattCommunicationStatus.Unreachable, null);
            return Task.FromResult(result).AsAsyncOperation();
        }

        public IAsyncOperation<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
        {
            if (inReach)
            {
                Value = value.ToArray();
                PhoneHostRuntime.WindowsRecords.Add("ble", Uuid + " = " + BitConverter.ToString(Value));
            }
            return Task.FromResult(inReach ? GattCommunicationStatus.Success : GattCommunicationStatus.Unreachable).AsAsyncOperation();
        }

        public IAsyncOperation<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            return Task.FromResult(inReach ? GattCommunicationStatus.Success : GattCommunicationStatus.Unreachable).AsAsyncOperation();
        }
    }
}
