/*
 * Identifies a BLE product by reading a two-byte product id from a service and looking it up in
 * the shared product catalog. InspectType stores the device, and GetProduct reads the id, finds
 * the matching catalog entry and registers a connection task when that entry asks for one. If the
 * read, the length check or the lookup fails, GetProduct returns the first catalog entry.
 * InspectType turns an entry with a non-blank DeviceType into a detection result carrying that
 * entry's properties, and returns null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    class NokiaProductIdInspector : IDeviceTypeInspector
    {
        /// <summary>
        /// The products for which copanions are available
        /// </summary>
        private readonly IList<ProductInfo> Products = ProductInfo.Products;

        private IBLEDevice device;
        public async Task<DeviceTypeDetectionResult> InspectType(IBLEDevice device)
        {
            this.device = device;

            Logger.Info("Inspecting product id from nokia config");
            ProductInfo currentProduct = await GetProduct();
            // After a fallback to the first catalog entry, a blank DeviceType on that entry makes
            // this method return null.
            if (!string.IsNullOrWhiteSpace(currentProduct.DeviceType))
            {
                DeviceTypeDetectionResult DeviceType = new DeviceTypeDetectionResult();
                DeviceType.Type = currentProduct.DeviceType;
                foreach (var property in currentProduct.Properties)
                {
                    DeviceType.Properties.Add(property);
                }

                return DeviceType;
            }
            Logger.Info("NPI:Couldn't identify product");
            return null;
        }

        private async Task EnableNotificationAndWriteValueOnceAsync(Guid service, Guid characteristic)
        {
            await device.EnableNotifyAsync(service, characteristic);
            var response = await device.ReadBytesAsync(service, characteristic);
            byte[] explodable = response;
            await device.WriteByteAsync(explodable[0], service, characteristic);
        }

        private async Task<ProductInfo> GetProduct()
        {
            try
            {
                //check via myrsky config service
                var response = await device.ReadBytesAsync(ExtendedGattServiceUuids.MyrskyService, ExtendedGattCharacteristicUuids.MyrskyProductId);
                byte[] prodId = response;
                if (prodId != null && prodId.Length == 2)
                {
                    Logger.Info("Product id found in myrsky service");
                    try
                    {
                        // The id is big-endian: for bytes { 0x01, 0x2C }, the value is 0x01 << 8
                        // plus 0x2C, which is 0x012C, or 300.
                        uint prodIdNum = (uint)((prodId[0] << 8) + prodId[1]);
                        ProductInfo prodInfo = Products.Where(p => p.ProductId == prodIdNum).FirstOrDefault();
                        if (prodInfo != null)
                        {
                            Logger.Info("Product id belongs to " + prodInfo.DeviceType );                                
                            // Registration happens before the entry is returned, so a failure here
                            // moves control to the catch and then to the fallback entry.
                            if (prodInfo.RegisterForConnectionTask)
                            {
                                Logger.Info("Product requires connection task registration");                                
                                await device.RegisterConnectionTask(ExtendedDeviceProperties.BLEConnectionTaskEntryPoint);
                            }
                            Logger.Info("returning Product");
                                return prodInfo;
                        }
                    }
                    catch
                    {
                        // Errors in the lookup or the registration stop in the debugger only when
                        // one is attached; otherwise they are ignored.
                        if (Debugger.IsAttached)
                            Debugger.Break();
                    }
                }
            }
            catch
            {
            }
            // Reached when the read throws, the id is not exactly two bytes, or no entry matches.
            // An empty catalog would make this index throw.
            return Products[0];
        }
    }
}
