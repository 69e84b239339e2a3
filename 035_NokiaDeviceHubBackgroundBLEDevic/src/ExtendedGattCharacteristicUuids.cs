/*
 * Holds GATT characteristic UUIDs as static getters, each parsing its braced string into a new
 * Guid on every read; Guid compares by value, so callers can match these against characteristic
 * UUIDs a device reports.
 */
using System;
using System.Linq;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Additional well-known characteristic UUIDs from GATT services 
    /// </summary>
    internal sealed class ExtendedGattCharacteristicUuids
    {
        /// <summary>
        /// These first five expand 16-bit Bluetooth assigned numbers onto the standard Bluetooth
        /// base UUID, so only the first group differs between them.
        /// </summary>
        public static Guid AlertLevel { get { return new Guid("{00002a06-0000-1000-8000-00805f9b34fb}"); } }
        public static Guid TxPowerLevel { get { return new Guid("{00002a07-0000-1000-8000-00805f9b34fb}"); } }
        public static Guid Manufacturer { get { return new Guid("{00002A29-0000-1000-8000-00805f9b34fb}"); } }
        public static Guid ModelNumber { get { return new Guid("{00002A24-0000-1000-8000-00805f9b34fb}"); } }
        public static Guid SerialNumber { get { return new Guid("{00002A25-0000-1000-8000-00805f9b34fb}"); } }
        /// <summary>
        /// The remaining UUIDs share one non-standard base and differ only in the first group; hex
        /// digit case does not matter when the string is parsed.
        /// </summary>
        public static Guid AccessoryColor { get { return new Guid("{90008801-0000-1000-8000-0002ee000001}"); } }
        public static Guid PreciousApplication { get { return new Guid("{90008803-0000-1000-8000-0002ee000001}"); } }
        public static Guid SoftwareReset { get { return new Guid("{90008804-0000-1000-8000-0002ee000001}"); } }
        public static Guid ProximityAudio { get { return new Guid("{90008805-0000-1000-8000-0002ee000001}"); } }
        public static Guid AudioState { get { return new Guid("{90008806-0000-1000-8000-0002ee000001}"); } }
        public static Guid GearAccessory { get { return new Guid("{90008807-0000-1000-8000-0002ee000001}"); } }
        public static Guid KeyPress { get { return new Guid("{90008808-0000-1000-8000-0002ee000001}"); } }
        /// <summary>
        /// The Myrsky entries run 99003302 to 99003306 in sequence, continuing from the
        /// MyrskyService value 99003301.
        /// </summary>
        public static Guid MyrskyProductId { get { return new Guid("{99003302-0000-1000-8000-0002ee000001}"); } }
        public static Guid MyrskyLightIntensity { get { return new Guid("{99003303-0000-1000-8000-0002ee000001}"); } }
        public static Guid MyrskyBatteryLow { get { return new Guid("{99003304-0000-1000-8000-0002ee000001}"); } }
        public static Guid MyrskyDoubleBlink { get { return new Guid("{99003305-0000-1000-8000-0002ee000001}"); } }
        public static Guid MyrskyRestoreFactory { get { return new Guid("{99003306-0000-1000-8000-0002ee000001}"); } }
    }
}
