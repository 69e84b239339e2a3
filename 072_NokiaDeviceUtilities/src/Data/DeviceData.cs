using System;

namespace Nokia.Device.Utilities.Data
{
    /// <summary>
    /// Device-level details, separate from the SIM record.
    /// </summary>
    public class DeviceData
    {
        internal DeviceData(string uniqueDeviceSerialNumber)
        {
            UniqueDeviceSerialNumber = uniqueDeviceSerialNumber;
        }

        /// <summary>
        /// The device's unique serial number (the key that stores tie to this device).
        /// </summary>
        public string UniqueDeviceSerialNumber { get; private set; }
    }
}
