using System;
using System.IO;
using System.Linq;
using Windows.Storage;

namespace Ixnotia.Locker.WP8.Common.Utility
{
    /// <summary>
    /// The camera roll files the locker uploads: photos and videos by their extension.
    /// </summary>
    public static class FileExtensionCompatibility
    {
        private static readonly string[] UploadableExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".mp4", ".mov", ".3gp", ".wmv" };

        public static bool IsUploadableFileExtension(IStorageItem file)
        {
            return UploadableExtensions.Contains(Path.GetExtension(file.Name), StringComparer.OrdinalIgnoreCase);
        }
    }
}
