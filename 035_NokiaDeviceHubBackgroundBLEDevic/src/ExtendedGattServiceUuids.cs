/*
 * Holds GATT service UUIDs as static getters that build a fresh Guid per read, for matching
 * against the services a device exposes.
 */
using System;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Additional well-known GATT services UUIDs 
    /// </summary>
    internal sealed class ExtendedGattServiceUuids
    {
        public static Guid ImmediateAlert { get { return new Guid("{00001802-0000-1000-8000-00805f9b34fb}"); } }
        public static Guid LinkLoss { get { return new Guid("{00001803-0000-1000-8000-00805f9b34fb}"); } }
        public static Guid TxPower { get { return new Guid("{00001804-0000-1000-8000-00805f9b34fb}"); } }
        public static Guid DeviceInformation { get { return new Guid("{0000180A-0000-1000-8000-00805f9b34fb}"); } }
        /// <summary>
        /// These two use the same non-standard base as the vendor characteristics, whose first
        /// groups continue from these values.
        /// </summary>
        public static Guid NokiaConfig { get { return new Guid("{90008800-0000-1000-8000-0002ee000001}"); } }
        public static Guid MyrskyService { get { return new Guid("{99003301-0000-1000-8000-0002ee000001}"); } }
        public static Guid HeartRateMonitor { get { return new Guid("{0000180D-0000-1000-8000-00805f9b34fb}"); } }
    }
}
