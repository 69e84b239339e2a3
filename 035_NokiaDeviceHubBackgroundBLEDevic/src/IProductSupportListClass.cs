using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>Which product families are supported.</summary>
    public interface IProductSupportListClass
    {
        bool IsMyrskySupported { get; }
        bool IsPreciousSupported { get; }
        bool IsPreciousMiniSupported { get; }
    }
}
