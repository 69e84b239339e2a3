/*
 * Pairs a storage item with a base name worked out once, at construction, by the file-type info
 * matched to that item.
 */
using Windows.Storage;

namespace Ixnotia.Locker.WP8.Common
{
    public class StorageItemBaseNamePair
    {
        public StorageItemBaseNamePair(IStorageItem storageItem)
        {
            StorageItem = storageItem;
            var type = DeviceMediaItemFileTypeInfo.GetDeviceMediaItemFileType(storageItem);
            var info = type.GetInfo();
            BaseName = info.GetBaseName(storageItem.Name);
        }

        public string BaseName { get; private set; }

        /// <summary>
        /// Assigning a different item later leaves BaseName as it was derived from the first one.
        /// </summary>
        public IStorageItem StorageItem { get; set; }
    }
}
