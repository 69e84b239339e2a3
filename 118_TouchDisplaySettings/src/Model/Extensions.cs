using System.Windows;
using Microsoft.Phone.Info;

namespace TouchDisplaySettings.Model
{
    /// <summary>
    /// Facts of the device that the pages lay themselves out by.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// A 1080x1920 screen; false when the device does not tell its resolution.
        /// </summary>
        internal static bool IsFullHD
        {
            get
            {
                object resolution;
                return DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out resolution) && (Size)resolution == new Size(1080, 1920);
            }
        }
    }
}
