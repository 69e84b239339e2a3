// Stand-in for the phone's Windows.Devices.Bluetooth.BluetoothLEDevice (Windows Runtime): a paired Bluetooth
// LE accessory. No accessory is paired here, so a lookup by address finds nothing (null), as on a phone
// without that accessory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;

namespace Windows.Devices.Bluetooth
{
    public sealed class BluetoothLEDevice
    {
        private readonly List<GattDeviceService> services = new List<GattDeviceService>();

        private BluetoothLEDevice(ulong bluetoothAddress)
        {
            BluetoothAddress = bluetoothAddress;
            DeviceId = "BluetoothLE#" + bluetoothAddress.ToString("x12");
            ConnectionStatus = BluetoothConnectionStatus.Disconnected;
        }

        public ulong BluetoothAddress { get; private set; }
        public string DeviceId { get; private set; }
        public BluetoothConnectionStatus ConnectionStatus { get; private set; }

        public static IAsyncOperation<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            return Task.FromResult<BluetoothLEDevice>(null).AsAsyncOperation();
        }

        public GattDeviceService GetGattService(Guid serviceUuid)
        {
            return services.Find(service => service.Uuid == serviceUuid);
        }
    }
}
