/*
 * Public Windows Runtime interface for objects that hold device properties: one is looked up by
 * its key string, and SetProperty takes no separate key argument, while a DeviceProperty is built
 * with key and value together.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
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
    [Guid(3192914696, 37059, 23261, 82, 109, 241, 109, 10, 16, 208, 201)]
    [VersionAttribute(0x1000000)]
    public interface IProperties 
    {
        /// <summary>
        /// Returns the key property (if existing)
        /// </summary>
        IDeviceProperty GetProperty(string key);
        /// <summary>
        /// Sets property
        /// </summary>
        void SetProperty(IDeviceProperty prop);
    }
}
