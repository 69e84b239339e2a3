using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal sealed partial class ProductSupportFlags
    {
        public bool IsMyrskySupported { get; private set; }
        public bool IsPreciousSupported { get; private set; }
        public bool IsPreciousMiniSupported { get; private set; }
    }
}
