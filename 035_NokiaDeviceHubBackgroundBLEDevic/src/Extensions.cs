/*
 * Exposes to Windows Runtime callers a static method, reached through IExtensionsStatic, that
 * turns an address string into an unsigned 64-bit number. The class holds no state.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [VersionAttribute(0x1000000)]
    [Static(typeof(IExtensionsStatic), 0x1000000)]
    [ThreadingAttribute(ThreadingModel.Both)]
    [MarshalingBehaviorAttribute(MarshalingType.Agile)]
    sealed public class Extensions : IExtensionsClass
    {
        public static extern ulong ToUlongFromBtAddress(string str);

        public extern override string ToString();
    }
}
