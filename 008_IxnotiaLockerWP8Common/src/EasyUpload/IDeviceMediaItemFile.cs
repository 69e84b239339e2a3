using System;
using System.Threading.Tasks;
using Windows.Storage;

namespace Ixnotia.Locker.WP8.Common.EasyUpload
{
    public interface IDeviceMediaItemFile
    {
        DeviceMediaItemFileTypes FileType { get; }
        string Name { get; }
        string Path { get; }
        DateTimeOffset DateCreated { get; }
        DateTimeOffset? DateModified { get; }
        /// <summary>
        /// Null until a size lookup has filled it; GetFileSize does that lookup.
        /// </summary>
        UInt64? FileSize { get; } // WP8 storage item does not have a size, we need to resort a look up using the yet to be exposed OpenAsync method, Other devices do have a size property

        Task<IStorageFile> GetStorageFile();
        Task<bool> IsEditedNokiaProCameraHighresPhotoAsync();
        /// <summary>
        /// Frees held storage handles once an upload or check is done.
        /// </summary>
        void ReleaseReferences();
        bool IsUserEditedComparedTo(IDeviceMediaItemFile deviceMediaItemFile);
        Task<UInt64> GetFileSize();
    }
}
