/*
 * Declares an internal partial class bound to IProductSupportListFactory, whose constructor
 * assigns the same three support flags as ProductSupportList.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
	[MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile)]
	[ThreadingAttribute(ThreadingModel.Both)]
	[VersionAttribute(0x1000000)]
	[Activatable(typeof(IProductSupportListFactory), 0x1000000)]
	internal sealed partial class ProductSupportFlags : IProductSupportListClass {
		/// <summary>
		/// Same argument order as ProductSupportList: myrsky, then precious, then preciousMini.
		/// </summary>
		public ProductSupportFlags([In] bool myrsky, [In] bool precious, [In] bool preciousMini) {
		    IsMyrskySupported = myrsky;
            IsPreciousSupported = precious;
            IsPreciousMiniSupported = preciousMini;
		}

	}
}
