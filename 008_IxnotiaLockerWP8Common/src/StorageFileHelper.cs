/*
 * Wraps the Windows Runtime path lookup so that a path resolves either to a StorageFile or to
 * null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;

namespace Ixnotia.Locker.WP8.Common
{
    public static class StorageFileHelper
    {
        public static async Task<StorageFile> GetFileFromPathAsync(string path)
        {
            try
            {
                var storageFile = await StorageFile.GetFileFromPathAsync(path);
                return storageFile;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (Exception)
            {
                // Every other failure also yields null, so callers must check for null and cannot
                // tell why the lookup failed.
                return null;
            }
        }
    }
}
