using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>The component's factory: the notification manager, the detector and the supported products.</summary>
    internal interface IFactoryClass
    {
        NotificationDispatcher GetNotificationDeviceManager();
        DeviceTypeDetector GetDeviceTypeDetector(ProductSupportFlags forProducts);
        ProductSupportFlags GetSupportedProducts();
    }
}
