/*
 * Enumerates the device media item kinds, with Default as zero.
 */
namespace Ixnotia.Locker.WP8.Common
{
    public enum DeviceMediaItemTypes
    {
        Default = 0,
        NokiaSmartCamera = 1,
        NokiaProCamera = 2,
    }
}
