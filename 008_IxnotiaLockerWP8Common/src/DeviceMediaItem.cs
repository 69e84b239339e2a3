/*
 * Groups one or more device storage files that share a base name into a single media item, along
 * with the item's media type and its album, which is the containing directory path. The two
 * factories read the type and the album from one file and attach every file with a back-reference
 * to the item being built. IsVideo, the creation-date bounds and the upload file are computed from
 * Files on first read and then cached, so Files should be complete before any of them is read,
 * because files added later are not reflected. Picking the thumbnail and upload files is handed to
 * the info object of DeviceMediaItemType.
 */
namespace Ixnotia.Locker.WP8.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Ixnotia.Locker.WP8.Common.EasyUpload;
    using Windows.Storage;

    public class DeviceMediaItem : IDeviceMediaItem
    {
        private readonly List<IDeviceMediaItemFile> _files = new List<IDeviceMediaItemFile>();
        private bool? _isVideo;
        private DateTimeOffset? _maxDateCreated;
        private DateTimeOffset? _minDateCreated;
        private IDeviceMediaItemFile _uploadFile;

        private DeviceMediaItem(
            DeviceMediaItemTypes mediaItemType,
            string baseName,
            string album)
        {
            DeviceMediaItemType = mediaItemType;
            BaseName = baseName;
            Album = album;
        }

        public bool IsVideo
        {
            get { 
                // Computed on first read and cached: true when any file name has a video extension
                // according to TransferAgent.HasVideoExtension.
                return (bool)(_isVideo ?? (_isVideo = Files.Any(x => TransferAgent.HasVideoExtension(x.Name))));
            }
        }

        public DateTimeOffset MaxDateCreated
        {
            get
            {
                // Latest DateCreated over all files, cached after the first read.
                return (DateTimeOffset)(_maxDateCreated ?? (_maxDateCreated = Files.Max(x => x.DateCreated)));
            }
        }

        public DateTimeOffset MinDateCreated
        {
            get
            {
                // Earliest DateCreated over all files, cached after the first read.
                return (DateTimeOffset)(_minDateCreated ?? (_minDateCreated = Files.Min(x => x.DateCreated)));
            }
        }

        public string BaseName { get; private set; }

        public string Album { get; private set; }

        /// <summary>
        /// Builds an item from one file, with the base name cut out by that file type's regex. For
        /// example, "WP_123_Pro.jpg" in the camera roll matches NokiaProCameraJpg and gives the
        /// base name "WP_123_Pro", and the album is the file's directory path.
        /// </summary>
        public static DeviceMediaItem From(IStorageItem file)
        {
            var deviceMediaItemFileType = DeviceMediaItemFileTypeInfo.GetDeviceMediaItemFileType(file);
            var deviceMediaItemFileTypeInfo = deviceMediaItemFileType.GetInfo();
            // With the Default info, the (.*) pattern captures the whole name, so the base name is
            // the full file name.
            var baseName = deviceMediaItemFileTypeInfo.GetBaseName(file.Name);
            var album = Path.GetDirectoryName(file.Path);
            var deviceMediaItem = new DeviceMediaItem(deviceMediaItemFileTypeInfo.MediaItemType, baseName, album);
            var deviceMediaItemFile = DeviceMediaItemFile.From(deviceMediaItem, file);
            deviceMediaItem.Files.Add(deviceMediaItemFile);
            return deviceMediaItem;
        }

        /// <summary>
        /// Uses the grouping key as the base name, but takes the media type and the album only from
        /// the first element, so all files in the group are expected to share a type family and a
        /// folder.
        /// </summary>
        public static DeviceMediaItem FromStorageItemBaseNamePairGrouping(IGrouping<string, StorageItemBaseNamePair> grouping)
        {
            var first = grouping.First().StorageItem;
            var deviceMediaItemFileType = DeviceMediaItemFileTypeInfo.GetDeviceMediaItemFileType(first);
            var deviceMediaItemFileTypeInfo = deviceMediaItemFileType.GetInfo();
            var mediaItemType = deviceMediaItemFileTypeInfo.MediaItemType;
            var baseName = grouping.Key;
            var album = Path.GetDirectoryName(first.Path);

            var deviceMediaItem = new DeviceMediaItem(mediaItemType, baseName, album);
            // Files keep the grouping's order, and each one is created with a back-reference to
            // this new item.
            deviceMediaItem.Files.AddRange(grouping.Select(x => x.StorageItem).Select(x => DeviceMediaItemFile.From(deviceMediaItem, x)));

            return deviceMediaItem;
        }

        public DeviceMediaItemTypes DeviceMediaItemType { get; private set; }

        public List<IDeviceMediaItemFile> Files
        {
            get
            {
                return _files;
            }
        }

        private bool HasAllFiles()
        {
            return !GetMissingFileTypes().Any();
        }

        public IEnumerable<DeviceMediaItemFileTypes> GetMissingFileTypes()
        {
            // Set difference of the file types that the media type requires and those already
            // present; for example, if {A, B} are required and the files have A, this yields B.
            return DeviceMediaItemType.GetInfo().FileItemTypes.Except(Files.Select(x => x.FileType));
        }

        public IDeviceMediaItemFile GetThumbnailFile()
        {
            return DeviceMediaItemType.GetInfo().SelectThumbnailFile(this);
        }

        public async Task<IDeviceMediaItemFile> GetUploadFileAsync()
        {
            // Caches the selected upload file; a null result is not cached, so the selection runs
            // again on the next call.
            return _uploadFile ?? (_uploadFile = await DeviceMediaItemType.GetInfo().SelectUploadFileAsync(this));
        }

        public IDeviceMediaItemFile GetDefaultUploadFile()
        {
            // Not cached: the media type info makes the selection on every call.
            return DeviceMediaItemType.GetInfo().SelectDefaultUploadFile(this);
        }

        public IDeviceMediaItemFile GetEditedUploadFile()
        {
            return DeviceMediaItemType.GetInfo().SelectEditedUploadFile(this);
        }

        /// <summary>
        /// Treats items as equal by BaseName alone, so the same base name in different albums or
        /// types counts as one item; the hash code uses the same key to stay consistent with
        /// Equals.
        /// </summary>
        private class DeviceMediaItemComparer : IEqualityComparer<IDeviceMediaItem>
        {
            public bool Equals(IDeviceMediaItem x, IDeviceMediaItem y)
            {
                return x.BaseName == y.BaseName;
            }

            public int GetHashCode(IDeviceMediaItem obj)
            {
                return obj.BaseName.GetHashCode();
            }
        }
    }
}
