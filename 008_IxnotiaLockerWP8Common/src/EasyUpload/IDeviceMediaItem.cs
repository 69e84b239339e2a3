using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;

namespace Ixnotia.Locker.WP8.Common.EasyUpload
{
    /// <summary>
    /// Abstraction for an MediaItem, which shall contain one or more four different related files
    /// Photo: 1 or more of NokiaProCameraJpg, NokiaProCameraJpgOriginal, NokiaProCameraHighres, and Default; 
    /// Video: 1 or more of NokiaProCameraJpg, NokiaSmartCameraPackage, and/or Default
    /// </summary>
    public interface IDeviceMediaItem
    {
        string Album { get; }
        string BaseName { get; }
        /// <summary>
        /// Min and max span the creation dates of all files in the item.
        /// </summary>
        DateTimeOffset MaxDateCreated { get; }
        DateTimeOffset MinDateCreated { get; }
        bool IsVideo { get; }
        List<IDeviceMediaItemFile> Files { get; }
        DeviceMediaItemTypes DeviceMediaItemType { get; }
        /// <summary>
        /// Lists the expected related files that are absent, so an incomplete item can be detected.
        /// </summary>
        IEnumerable<DeviceMediaItemFileTypes> GetMissingFileTypes();
        IDeviceMediaItemFile GetThumbnailFile();
        /// <summary>
        /// Async because picking the upload file may need to open files, for example to detect an
        /// edited high-res photo.
        /// </summary>
        Task<IDeviceMediaItemFile> GetUploadFileAsync();
        IDeviceMediaItemFile GetDefaultUploadFile();
        IDeviceMediaItemFile GetEditedUploadFile();
    }
}
