using System;
using Windows.Devices.Bluetooth;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    ///   Implementation of device factory creating instances of IBLEDevice using Windows Runtime API
    /// </summary>
    class BLEDeviceCreator : IDeviceCreator
    {
        /// <summary>
        /// Blocks on the async lookup so callers get a device or null synchronously; every failure,
        /// including a malformed address, is logged and turned into null.
        /// </summary>
        public IBLEDevice GetDevice(string address)
        {
            try
            {
                // An unparsable address converts to 0, so the lookup still runs and fails or finds
                // nothing rather than throwing here.
                var getDeviceTask = BluetoothLEDevice.FromBluetoothAddressAsync(Nokia.DeviceHub.BackgroundBLEDevices.BluetoothAddressExtensions.ToUlongFromBtAddress(address)).AsTask();
                getDeviceTask.Wait();
                var device = getDeviceTask.Result;

                var ret = new BLEDevice(device, address);
                // Logging after construction means this line appears only when a BLEDevice was
                // actually built.
                Logger.Info("BluetoothLEDevice.FromBluetoothAddressAsync " + address.ToString());
                return ret;
            }
            catch (Exception ex)
            {
                // The device was not found, e.g. it hasn't yet finished pairing
                if (ex.HResult == -2147023728)
                    Logger.Warning("Device not yet in the list" + address);
                Logger.Warning("Couldn't create BLE Device " + ex.Message + address);
            }
            // Null tells the detector to skip this entry and continue with the next one.
            return null;
        }
    }
}
