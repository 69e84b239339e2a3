/*
 * Identifies which supported accessory a BLE device is by reading one characteristic from a config
 * service and comparing its bytes with known identifiers. The constructor uses two support flags
 * to fill a list of accessory entries, each with a type, a 16-byte identifier and its properties.
 * InspectType stores the device in a field. The async GetAccessoryType then reads the
 * characteristic, and the byte overload matches the data against the list. A match yields a
 * detection result with the entry's properties plus a BLE connection-type property; otherwise the
 * result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    class NokiaConfigServiceInspector : IDeviceTypeInspector
    {
        enum AccessoryType
        {
            Unknown = 0x00,
            Precious = 0x01,
            PreciousMini = 0x02,
        }
        /// <summary>
        /// Both identifiers are 16 bytes long and differ only at index 12, so the byte-by-byte
        /// comparison below can tell them apart.
        /// </summary>
        internal readonly byte[] PRECIOUS_ID = new byte[] { 0x01, 0x00, 0x00, 0xEE, 0x02, 0x00, 0x00, 0x80, 0x00, 0x10, 0x00, 0x00, 0xA0, 0x88, 0x00, 0x90 };
        internal readonly byte[] PRECIOUS_MINI_ID = new byte[] { 0x01, 0x00, 0x00, 0xEE, 0x02, 0x00, 0x00, 0x80, 0x00, 0x10, 0x00, 0x00, 0xB0, 0x88, 0x00, 0x90 };

        class AccessoryTypeContainer
        {
            public AccessoryType Type { get; set; }
            public byte[] TypeId { get; set; }
            public List<DeviceProperty2> Properties { get; set; }
        }
        private List<AccessoryTypeContainer> availableAccessories;
        /// <summary>
        /// When both flags are false the list stays empty, and every inspection then ends as
        /// Unknown and returns null.
        /// </summary>
        public NokiaConfigServiceInspector(bool supportPrecious, bool supportPreciousMini)
        {
            availableAccessories = new List<AccessoryTypeContainer>();
            if (supportPrecious)
            {
                availableAccessories.Add(new AccessoryTypeContainer()
                    {
                        Type = AccessoryType.Precious,
                        TypeId = PRECIOUS_ID,
                        Properties = new List<DeviceProperty2>() {new DeviceProperty2(ExtendedDeviceProperties.NoPinKey, ExtendedDeviceProperties.NoPinKeyValue) }
                    });
            }
            if (supportPreciousMini)
            {
                availableAccessories.Add(new AccessoryTypeContainer()
                    {
                        Type = AccessoryType.PreciousMini,
                        TypeId = PRECIOUS_MINI_ID,
                        Properties = new List<DeviceProperty2>() { new DeviceProperty2(ExtendedDeviceProperties.NoPinKey, ExtendedDeviceProperties.NoPinKeyValue) }
                    });
            }
        }

        /// <summary>
        /// Set by InspectType and read by GetAccessoryType, so InspectType must assign it before
        /// the read.
        /// </summary>
        private IBLEDevice device;
        public async Task<DeviceTypeDetectionResult> InspectType(IBLEDevice device)
        {

            Logger.Info("Inspecting nokia config service");
            this.device = device;
            var type = await GetAccessoryType();
            if (type != AccessoryType.Unknown)
            {
                DeviceTypeDetectionResult DeviceType = new DeviceTypeDetectionResult();
                DeviceType.Type = type.ToString();
                var currentProduct = availableAccessories.Where(d => d.Type == type).FirstOrDefault();
                if (currentProduct != null)
                    foreach (var property in currentProduct.Properties)
                        DeviceType.Properties.Add(property);
                // Added after the entry's own properties, so it always comes last in the result.
                DeviceType.Properties.Add(new DeviceProperty2(ExtendedDeviceProperties.ConnectionTypeKey, ExtendedDeviceProperties.ConnectionTypeValueBLE));
                return DeviceType;
            }
            Logger.Info("NCS:Couldn't identify product");
            return null;
        }

        private async Task<AccessoryType> GetAccessoryType()
        {
            try
            {
                // Any failure in the read is swallowed by the empty catch, and a null response
                // also falls through; both give Unknown.
                var response = await device.ReadBytesAsync(ExtendedGattServiceUuids.NokiaConfig, ExtendedGattCharacteristicUuids.GearAccessory);
                byte[] data = response;
                if (data != null)
                {
                    Logger.Info("Gear accessory characteristic read");
                    return GetAccessoryType(data);
                }
            }
            catch
            {
            }
            return AccessoryType.Unknown;
        }

        /// <summary>
        /// Compares in list order and returns the first entry whose identifier equals the data
        /// exactly in length and content. For example, 16 bytes with 0xB0 at index 12 match only
        /// the mini entry, if that entry is in the list.
        /// </summary>
        private AccessoryType GetAccessoryType(byte[] data)
        {
            foreach (var accessory in availableAccessories)
            {
                if (accessory.TypeId == null || data.Length != accessory.TypeId.Length)
                    continue;
                bool match = true;
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] != accessory.TypeId[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                    return accessory.Type;
            }
            return AccessoryType.Unknown;
        }
    }
}
