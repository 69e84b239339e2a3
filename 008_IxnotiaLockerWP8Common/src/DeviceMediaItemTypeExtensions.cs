/*
 * Maps each media item type enum value to its singleton info, which holds the required file types
 * and the file selection rules that DeviceMediaItem uses.
 */
namespace Ixnotia.Locker.WP8.Common
{
    using System;

    public static class DeviceMediaItemTypeExtensions
    {
        public static DeviceMediaItemTypeInfo GetInfo(this DeviceMediaItemTypes itemType)
        {
            switch (itemType)
            {
                case DeviceMediaItemTypes.Default:
                    return DeviceMediaItemTypeInfo.Default;
                case DeviceMediaItemTypes.NokiaSmartCamera:
                    return DeviceMediaItemTypeInfo.NokiaSmartCamera;
                case DeviceMediaItemTypes.NokiaProCamera:
                    return DeviceMediaItemTypeInfo.NokiaProCamera;
                default:
                    // Unknown enum values fail here instead of returning a null info.
                    throw new ArgumentOutOfRangeException("itemType");
            }
        }
    }
}
