/*
 * Maps each file-type enum value to its singleton info object and exposes the ordered list of
 * non-default types that file-type detection scans, taking the first match.
 */
namespace Ixnotia.Locker.WP8.Common
{
    using System;
    using System.Collections.Generic;

    public static class DeviceMediaItemFileTypeExensions
    {
        /// <summary>
        /// Scan order for GetDeviceMediaItemFileType, which returns the first match. Default is
        /// left out, so the scan never picks it.
        /// </summary>
        private static readonly List<DeviceMediaItemFileTypes> _nonDefault = new List<DeviceMediaItemFileTypes>
            {
                DeviceMediaItemFileTypes.NokiaProCameraJpg, 
                DeviceMediaItemFileTypes.NokiaProCameraJpgOriginal, 
                DeviceMediaItemFileTypes.NokiaProCameraHighres, 
                DeviceMediaItemFileTypes.NokiaSmartCameraJpg, 
                DeviceMediaItemFileTypes.NokiaSmartCameraPackage
            };

        /// <summary>
        /// Any value outside these cases throws ArgumentOutOfRangeException.
        /// </summary>
        public static DeviceMediaItemFileTypeInfo GetInfo(this DeviceMediaItemFileTypes fileType)
        {
            switch (fileType)
            {
                case DeviceMediaItemFileTypes.Default:
                    return DeviceMediaItemFileTypeInfo.Default;
                case DeviceMediaItemFileTypes.NokiaProCameraJpg:
                    return DeviceMediaItemFileTypeInfo.NokiaProCameraJpg;
                case DeviceMediaItemFileTypes.NokiaProCameraJpgOriginal:
                    return DeviceMediaItemFileTypeInfo.NokiaProCameraJpgOriginal;
                case DeviceMediaItemFileTypes.NokiaProCameraHighres:
                    return DeviceMediaItemFileTypeInfo.NokiaProCameraHighres;
                case DeviceMediaItemFileTypes.NokiaSmartCameraJpg:
                    return DeviceMediaItemFileTypeInfo.NokiaSmartCameraJpg;
                case DeviceMediaItemFileTypes.NokiaSmartCameraPackage:
                    return DeviceMediaItemFileTypeInfo.NokiaSmartCameraPackage;
                default:
                    throw new ArgumentOutOfRangeException("fileType");
            }
        }

        /// <summary>
        /// Returns the shared static list itself rather than a copy.
        /// </summary>
        public static IEnumerable<DeviceMediaItemFileTypes> NonDefault()
        {
            return _nonDefault;
        }
    }
}
