/*
 * Wraps one file that belongs to a DeviceMediaItem. The From factories check that the file's base
 * name matches the item's before building an instance. The instance then fetches the StorageFile
 * on first use and caches it, along with its BasicProperties, the modified date and the size
 * derived from them. Helper methods decide whether this is the item's upload file, whether it was
 * created more than five seconds after another file, and whether a JPEG's XMP metadata reports an
 * edit. ReleaseReferences drops the cached file, the properties and the owner link, so the lazy
 * getters reopen the file from Path on their next call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Ixnotia.Locker.WP8.Common.EasyUpload;
using Microsoft.Phone.Info;

namespace Ixnotia.Locker.WP8.Common
{
  public class DeviceMediaItemFile : IDeviceMediaItemFile
  {
    /// <summary>
    /// Margin used by IsUserEditedComparedTo: creation times that differ by five seconds or less
    /// are not treated as a later edit.
    /// </summary>
    public static readonly TimeSpan UserEditableTimespan = new TimeSpan(0, 0, 5);
    public const string JpegExtension = ".jpg";

    private DeviceMediaItem _mediaItem;
    private BasicProperties _basicProperties;
    private StorageFile _storageFile;

    /// <summary>
    /// Private, so every instance comes through From, which enforces the base-name match.
    /// </summary>
    private DeviceMediaItemFile(DeviceMediaItem mediaItem)
    {
      _mediaItem = mediaItem;
    }

    public static DeviceMediaItemFile From(DeviceMediaItem mediaItem, IStorageItem storageFile)
    {
      // The file type is taken from the path, and it decides how the base name is cut from the
      // file name.
      var fileType = DeviceMediaItemFileTypeInfo.GetDeviceMediaItemFileType(storageFile.Path);
      return From(mediaItem, fileType, storageFile);
    }

    public static DeviceMediaItemFile From(DeviceMediaItem mediaItem, DeviceMediaItemFile deviceMediaItemFile)
    {
      var fileType = DeviceMediaItemFileTypeInfo.GetDeviceMediaItemFileType(deviceMediaItemFile.Path);
      // Copies path and creation date from an existing file but binds them to another media item,
      // without touching storage.
      return From(mediaItem, fileType, deviceMediaItemFile.Path, deviceMediaItemFile.DateCreated);
    }

    public static DeviceMediaItemFile From(DeviceMediaItem mediaItem, DeviceMediaItemFileTypes fileType, IStorageItem storageFile)
    {
      return From(mediaItem, fileType, storageFile.Path, storageFile.DateCreated.DateTime);
    }

    /// <summary>
    /// Every public factory ends here; throws ArgumentException when the base name extracted for
    /// this file type differs from mediaItem.BaseName.
    /// </summary>
    private static DeviceMediaItemFile From(DeviceMediaItem mediaItem, DeviceMediaItemFileTypes fileType, string path, DateTimeOffset dateCreated)
    {
      var fileName = System.IO.Path.GetFileName(path);
      var baseName = fileType.GetInfo().GetBaseName(fileName);

      if (!string.Equals(mediaItem.BaseName, baseName))
        throw new ArgumentException(string.Format("BaseName mismatch: {0} <-> {1}", mediaItem.BaseName, baseName));

      return new DeviceMediaItemFile(mediaItem)
        {
          Path = path,
          DateCreated = dateCreated,
          Name = fileName,
          FileType = fileType
        };
    }

    /// <summary>
    /// Returns true if this instance is the upload file for the owning media item.
    /// </summary>
    public async Task<bool> IsUploadFile()
    {
      // With no owner, for example after ReleaseReferences, the file counts as the upload file.
      if (MediaItem == null)
        return true;

      var uploadFile = await MediaItem.GetUploadFileAsync();
      // Reference comparison, so only the very instance the media item returns matches.
      return uploadFile == this;
    }

    /// <summary>
    /// Returns true if this file is the XMP XML metadata has been edited in the Nokia Pro Camera.
    /// </summary>
    public async Task<bool> IsEditedNokiaProCameraHighresPhotoAsync()
    {
      // Only a case-insensitive .jpg extension is inspected; anything else returns false without
      // opening the file.
      if (Path == null || System.IO.Path.GetExtension(Path) == null || System.IO.Path.GetExtension(Path).ToLowerInvariant() != JpegExtension)
        return false;

      // Zero asks AsStreamForRead for an unbuffered stream; devices with a lower memory limit get
      // a 1024-byte buffer instead.
      var streamBufferSize = 0;
      // If the application can use less than 35 MB, a small read buffer is used.
      if (DeviceStatus.ApplicationMemoryUsageLimit < 36700160)
        streamBufferSize = 1024;

      // File reading and parsing run on a thread-pool task.
      var xmpEdit = await Task.Run(async() =>
        {
          var storageFile = await StorageFile.GetFileFromPathAsync(Path);
          string xmlString = null;
          using (var inputStream = await storageFile.OpenSequentialReadAsync())
          {
            var stream = inputStream.AsStreamForRead(streamBufferSize);
            // The stream is passed by reference and may be replaced; the XMP XML is then read
            // through the same reference.
            var uploc = JpegSegment.GetXmpSegment(ref stream);
            if (uploc == null)
              return false;

            xmlString = uploc.GetXmpXml(ref stream);
            stream.Dispose();
          }

          // Missing or empty XML yields false.
          return !string.IsNullOrEmpty(xmlString) && NokiaProCameraXmpMetadata.IsEdited(xmlString);
        }).ConfigureAwait(false);

      return xmpEdit;
    }

    /// <summary>
    /// True if this media item file was edited after the <paramref name="deviceMediaItemFile"/>.
    /// </summary>
    public bool IsUserEditedComparedTo(IDeviceMediaItemFile deviceMediaItemFile)
    {
      if (this == deviceMediaItemFile)
        return false;

      // Example: created at 10:00:07 versus 10:00:00 gives 7 s > 5 s, so true; exactly 5 s or an
      // earlier date gives false.
      return DateCreated.Subtract(deviceMediaItemFile.DateCreated) > UserEditableTimespan;
    }

    public DeviceMediaItem MediaItem
    {
      get { return _mediaItem; }
    }

    public string Name { get; private set; }
    public string Path { get; private set; }
    public DateTimeOffset DateCreated { get; private set; }
    public DeviceMediaItemFileTypes FileType { get; private set; }
    public DateTimeOffset? DateModified { get; private set; }

    /// <summary>
    /// The value is cached after the first call, so later calls skip storage.
    /// </summary>
    public async Task<DateTimeOffset> GetDateModified()
    {
      if (DateModified == null)
      {
        var basicProperties = await GetBasicProperties();
        DateModified = basicProperties.DateModified;
      }

      return DateModified.Value;
    }

    public ulong? FileSize { get; private set; }

    public async Task<ulong> GetFileSize()
    {
      if (FileSize == null)
      {
        var basicProperties = await GetBasicProperties().ConfigureAwait(false);
        FileSize = basicProperties.Size;
      }

      return FileSize.Value;
    }

    /// <summary>
    /// Shared by both property getters, so BasicProperties load once until ReleaseReferences clears
    /// them.
    /// </summary>
    private async Task<BasicProperties> GetBasicProperties()
    {
      if (_basicProperties == null)
      {
        var storageFile = await GetStorageFile().ConfigureAwait(false);
        _basicProperties = await storageFile.GetBasicPropertiesAsync();
      }

      return _basicProperties;
    }

    public async Task<IStorageFile> GetStorageFile()
    {
      if (_storageFile == null)
      {
        _storageFile = await StorageFile.GetFileFromPathAsync(Path);
      }

      return _storageFile;
    }

    /// <summary>
    /// DateModified and FileSize stay cached; only the storage objects and the owner are dropped.
    /// </summary>
    public void ReleaseReferences()
    {
      _storageFile = null;
      _basicProperties = null;
      _mediaItem = null;
    }
  }
}
