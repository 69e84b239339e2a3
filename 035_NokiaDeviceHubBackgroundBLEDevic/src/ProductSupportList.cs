/*
 * Public Windows Runtime class holding three read-only support flags, IsMyrskySupported,
 * IsPreciousSupported and IsPreciousMiniSupported, set by its constructor and fixed afterwards.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    [Activatable(typeof(IProductSupportListFactory), 0x1000000)]
    [ThreadingAttribute(ThreadingModel.Both)]
    [MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile)]
    [VersionAttribute(0x1000000)]
    sealed public class ProductSupportList : IProductSupportListClass {
        public override string ToString() { return GetType().FullName; }

        public bool IsMyrskySupported { get; private set; }
        public bool IsPreciousSupported { get; private set; }
        public bool IsPreciousMiniSupported { get; private set; }

        /// <summary>
        /// Arguments map in order to Myrsky, Precious and PreciousMini; for example (true, false,
        /// false) leaves only IsMyrskySupported true.
        /// </summary>
        public ProductSupportList([In] bool myrsky, [In] bool precious, [In] bool preciousMini) {
            IsMyrskySupported = myrsky;
            IsPreciousSupported = precious;
            IsPreciousMiniSupported = preciousMini;
        }
    }
}
