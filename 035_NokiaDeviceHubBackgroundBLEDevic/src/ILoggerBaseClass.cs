/*
 * Instance interface restricted to LoggerBase, carrying the one call that hands an Ilog
 * implementation to the shared logger.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [VersionAttribute(0x1000000)]
    [ExclusiveTo(typeof(LoggerBase))]
    [GuidAttribute(240237551, 60615, 22316, 100, 251, 30, 151, 180, 208, 179, 125)]
    interface ILoggerBaseClass
    {
        void SetLogger([System.Runtime.InteropServices.In] Ilog log);
    }
}
