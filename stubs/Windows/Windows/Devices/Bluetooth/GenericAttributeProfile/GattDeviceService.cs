// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService (Windows Runtime):
// one service of an accessory and its characteristics.
using System;
using System.Collections.Generic;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public sealed class GattDeviceService
    {
        private readonly List<GattCharacteristic> characteristics = new List<GattCharacteristic>();

        internal GattDeviceService(Guid uuid)
        {
            Uuid = uuid;
        }

        /// <summary>A service of an accessory that a caller supplies.</summary>
        public GattDeviceService(Guid uuid, params GattCharacteristic[] characteristics) : this(uuid)
        {
            this.characteristics.AddRange(characteristics);
        }

        public Guid Uuid { get; private set; }

        public IReadOnlyList<GattCharacteristic> GetCharacteristics(Guid characteristicUuid)
        {
            return characteristics.FindAll(c => c.Uuid == characteristicUuid);
        }
    }
}
