/*
 * Keeps a static table of known products, each identified by a numeric product id and paired with
 * a device type name, a flag for registering a connection background task, and default device
 * properties as key and value pairs. The static constructor builds the table once. Each entry's
 * instance constructor starts with an empty property list, which the table's object initializers
 * then replace.
 */
using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal class ProductInfo
    {
        /// <summary>
        /// Ids of the three Myrsky variants; each has one entry in Products, and the three property
        /// sets differ only in the ColorKey value.
        /// </summary>
        internal const uint ProductIdMyrskyWhite = 0xae02;
        internal const uint ProductIdMyrskyGreen = 0xae03;
        internal const uint ProductIdMyrskyOrange = 0xae04;
        
        /// <summary>
        /// Properties starts as an empty list; the table replaces it through the public setter for
        /// each Myrsky entry, so only the id 0 entry keeps the empty list.
        /// </summary>
        public ProductInfo(uint id, string type, bool registerConnectionTask)
        {
            this.RegisterForConnectionTask = registerConnectionTask;
            this.ProductId = id;
            this.DeviceType = type;
            this.Properties = new List<DeviceProperty2>();
        }
        
        /// <summary>
        /// Runs once, before the first use of any ProductInfo static such as Products, so the table
        /// exists before any lookup.
        /// </summary>
        static ProductInfo()
        {
            // Order: id 0 with an empty type and no connection task, then white, green and orange.
            // Each Myrsky entry registers for the connection task, with BLE connection type, phone
            // battery listener true, application notification listener false, daylight intensity
            // "3" (from 3.ToString()) and the default night mode range.
            Products = new List<ProductInfo>()
            {
                new ProductInfo(0, string.Empty, false),
                new ProductInfo(ProductIdMyrskyWhite, ExtendedDeviceProperties.MyrskyDeviceType, true) { Properties = new List<DeviceProperty2>
                {
                    new DeviceProperty2(ExtendedDeviceProperties.ConnectionTypeKey, ExtendedDeviceProperties.ConnectionTypeValueBLE), 
                    new DeviceProperty2(ExtendedDeviceProperties.IsPhoneBatteryListenerKey, ExtendedDeviceProperties.TrueValue),
                    new DeviceProperty2(ExtendedDeviceProperties.IsApplicationNotificationListenerKey, ExtendedDeviceProperties.FalseValue),
                    new DeviceProperty2(ExtendedDeviceProperties.UserSetDayLightIntensityKey, 3.ToString()),
                    new DeviceProperty2(ExtendedDeviceProperties.NightModeRange, ExtendedDeviceProperties.DefaultNightModeRange),
                    new DeviceProperty2(ExtendedDeviceProperties.ColorKey, ExtendedDeviceProperties.ColorValueWhite)
                    }
                },
                new ProductInfo(ProductIdMyrskyGreen, ExtendedDeviceProperties.MyrskyDeviceType, true) { Properties = new List<DeviceProperty2>
                {
                    new DeviceProperty2(ExtendedDeviceProperties.ConnectionTypeKey, ExtendedDeviceProperties.ConnectionTypeValueBLE), 
                    new DeviceProperty2(ExtendedDeviceProperties.IsPhoneBatteryListenerKey, ExtendedDeviceProperties.TrueValue),
                    new DeviceProperty2(ExtendedDeviceProperties.IsApplicationNotificationListenerKey, ExtendedDeviceProperties.FalseValue),
                    new DeviceProperty2(ExtendedDeviceProperties.UserSetDayLightIntensityKey, 3.ToString()),
                    new DeviceProperty2(ExtendedDeviceProperties.NightModeRange, ExtendedDeviceProperties.DefaultNightModeRange),
                    new DeviceProperty2(ExtendedDeviceProperties.ColorKey, ExtendedDeviceProperties.ColorValueGreen)
                    }
                },
                new ProductInfo(ProductIdMyrskyOrange, ExtendedDeviceProperties.MyrskyDeviceType, true) { Properties = new List<DeviceProperty2>
                {
                    new DeviceProperty2(ExtendedDeviceProperties.ConnectionTypeKey, ExtendedDeviceProperties.ConnectionTypeValueBLE), 
                    new DeviceProperty2(ExtendedDeviceProperties.IsPhoneBatteryListenerKey, ExtendedDeviceProperties.TrueValue),
                    new DeviceProperty2(ExtendedDeviceProperties.IsApplicationNotificationListenerKey, ExtendedDeviceProperties.FalseValue),
                    new DeviceProperty2(ExtendedDeviceProperties.UserSetDayLightIntensityKey, 3.ToString()),
                    new DeviceProperty2(ExtendedDeviceProperties.NightModeRange, ExtendedDeviceProperties.DefaultNightModeRange),
                    new DeviceProperty2(ExtendedDeviceProperties.ColorKey, ExtendedDeviceProperties.ColorValueOrange)
                    }
                }
                };
        }
        
        /// <summary>
        /// Returns the product id
        /// </summary>
        public uint ProductId
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Returns the static device info properties
        /// </summary>
        public IList<DeviceProperty2> Properties
        {
            // Public setter lets the initializers replace the list; each entry gets its own new
            // List, so editing one entry's properties leaves the others unchanged.
            get;
            set;
        }

        /// <summary>
        /// If true, background task is registered for new connection
        /// </summary>
        public bool RegisterForConnectionTask
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the device type name of this product
        /// </summary>
        public string DeviceType
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Filled by the static constructor; readonly stops the reference from being replaced, not
        /// the list's contents from changing.
        /// </summary>
        internal static readonly IList<ProductInfo> Products;
    }
}
