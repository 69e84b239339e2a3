/*
 * Lists what the notification and type detection code needs from one Bluetooth LE device: its
 * address, registering a connection-triggered background task by entry point name, and reading,
 * writing or enabling notify on a GATT characteristic picked by service and characteristic GUIDs.
 */
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Background;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal interface IBLEDevice
    {
        string BluetoothAddress { get; }

        Task<bool> RegisterConnectionTask(string entryPoint);

        Task<byte[]> ReadBytesAsync(Guid serviceId, Guid characteristic);

        Task<bool> WriteBytesAsync(byte[] val, Guid service, Guid characteristic);

        Task<bool> WriteByteAsync(byte val, Guid service, Guid characteristic);

        Task<bool> EnableNotifyAsync(Guid serviceId, Guid characteristic);
    }
}
