/*
 * Internal contract that takes one IBLEDevice and asynchronously produces a
 * DeviceTypeDetectionResult for it.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal interface IDeviceTypeInspector
    {
        Task<DeviceTypeDetectionResult> InspectType(IBLEDevice device);
    }
}
