/*
 * Factory interface, restricted to ProductSupportList, whose three flags become IsMyrskySupported,
 * IsPreciousSupported and IsPreciousMiniSupported in that order.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [VersionAttribute(0x1000000)]
    [ExclusiveTo(typeof(ProductSupportList))]
    [Windows.Foundation.Metadata.GuidAttribute(4074454871, 16999, 23448, 84, 3, 61, 39, 65, 213, 119, 239)]
    interface IProductSupportListFactory
    {
        ProductSupportList CreateProductSupportList([In] bool myrsky, [In]  bool precious, [In] bool preciousMini);
    }
}
