// Stand-in for the phone's Windows.Devices.Bluetooth.BluetoothLEDevice (Windows Runtime): a paired Bluetooth
// LE accessory. No accessory is paired here, so a lookup by address finds nothing (null), as on a phone
// without that accessory, unless a caller (an example or a test) pairs one that it supplies: connected, with
// the services and characteristics it is given.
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

        private static readonly List<BluetoothLEDevice> paired = new List<BluetoothLEDevice>();

        /// <summary>An accessory that a caller supplies: connected, with these services.</summary>
        public BluetoothLEDevice(ulong bluetoothAddress, params GattDeviceService[] services) : this(bluetoothAddress)
        {
            this.services.AddRange(services);
            ConnectionStatus = BluetoothConnectionStatus.Connected;
        }

        /// <summary>Pairs a supplied accessory with the phone, in place of one of the same address.</summary>
        public static void Pair(BluetoothLEDevice device)
        {
            lock (paired)
            {
                paired.RemoveAll(d => d.BluetoothAddress == device.BluetoothAddress);
                paired.Add(device);
            }
        }

        public ulong BluetoothAddress { get; private set; }
        public string DeviceId { get; private set; }
        public BluetoothConnectionStatus ConnectionStatus { get; private set; }

        public static IAsyncOperation<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            lock (paired)
                return Task.FromResult(paired.Find(d => d.BluetoothAddress == bluetoothAddress)).AsAsyncOperation();
        }

        public GattDeviceService GetGattService(Guid serviceUuid)
        {
            return services.Find(service => service.Uuid == serviceUuid);
        }
    }
}
