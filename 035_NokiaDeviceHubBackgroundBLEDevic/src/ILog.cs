/*
 * Text sink a host supplies as a Windows Runtime interface; LoggerBase.SetLogger installs it as
 * the shared logger.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [GuidAttribute(450838093, 57336, 22564, 117, 0, 75, 85, 122, 19, 106, 34)]
    [VersionAttribute(0x1000000)]
    public interface Ilog
    {
        void Print(string str);
    }
}
