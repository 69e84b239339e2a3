using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    ///   Factory class providing access to BLE implementation of device managers
    /// </summary>
    internal sealed class DeviceFactory : IFactoryClass
    {
        /// <summary>
        ///   Workaround related to the lack of dependency injection support on the memebr parameterized
        ///   constructors in Windows Runtime Component
        /// </summary>
        /// <returns>Notification Device Manager instance</returns>
        public NotificationDispatcher GetNotificationDeviceManager()
        {
            // A new creator is made per call, so dispatchers share no creator state.
            return new NotificationDispatcher(new BLEDeviceCreator());
        }

        /// <summary>
        ///   Implementation of IFactoryClass interface returning BLE implemetation of
        ///    Device Type Detector.
        /// </summary>
        /// <param name="forProducts">
        ///   Supported set of Nokia Products which are to be recognized.
        /// </param>
        /// <returns>
        ///   Resulting object instanced must match an expected type of implementation of a particular BT profile.
        /// </returns>
        public DeviceTypeDetector GetDeviceTypeDetector(ProductSupportFlags forProducts)
        {
            // Inspectors run in list order and the first match wins, so order sets precedence.
            var inspectors = new List<IDeviceTypeInspector>();

            // The Myrsky inspector goes first, so it is tried before the config service inspector.
            if (forProducts.IsMyrskySupported)
                inspectors.Add(new NokiaProductIdInspector());

            // Added even when both Precious flags are false; the flags are passed in for it to
            // handle.
            inspectors.Add(new NokiaConfigServiceInspector(forProducts.IsPreciousSupported, forProducts.IsPreciousMiniSupported));

            DeviceTypeDetector detector = new DeviceTypeDetector(inspectors, new BLEDeviceCreator());
            return detector;
        }

        /// <summary>
        ///   Implementation of IFactoryClass interface returning all supported products of the BLE implemenation.
        /// </summary>
        /// <returns>
        ///   Supported products instances
        /// </returns>
        public ProductSupportFlags GetSupportedProducts()
        {
            Logger.Info(">>>BLE:GetSupportedProducts");
            // This BLE implementation reports all three product families as supported.
            return new ProductSupportFlags(true, true, true);
        }
    }
}
