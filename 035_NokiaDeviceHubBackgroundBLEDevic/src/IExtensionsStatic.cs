/*
 * Static-members interface for Extensions; Windows Runtime callers reach ToUlongFromBtAddress
 * through it, passing a string and getting a ulong back.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [Windows.Foundation.Metadata.GuidAttribute(1332495524, 7171, 23207, 87, 67, 122, 55, 233, 131, 130, 32)]
    [VersionAttribute(0x1000000)]
    [ExclusiveTo(typeof(Extensions))]
    internal interface IExtensionsStatic
    {
        ulong ToUlongFromBtAddress([In] string str);
    }
}
