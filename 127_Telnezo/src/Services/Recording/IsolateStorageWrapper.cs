using System;
using System.IO;
using System.IO.IsolatedStorage;
using Telnezo.Resources;

namespace Telnezo.Services.Recording
{
    /// <summary>
    /// Where recordings go: the Videos folder of the isolated store, one file a recording named by its time; a new one
    /// needs MinimumSpace megabytes free.
    /// </summary>
    public class IsolateStorageWrapper : IIsolateStorageWrapper
    {
        private const string Folder = "Videos";

        public string LastFileName { get; set; }
        public string LastFilePath { get; set; }
        public string LastCompletePath { get; set; }

        public bool EnoughFreeSpace()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.AvailableFreeSpace > long.Parse(AppResources.MinimumSpace) * 1024 * 1024;
            }
        }

        public string GetLastFileName()
        {
            LastFileName = DateTime.Now.ToString("yyyyMMddHHmmss") + AppResources.VideoExtension;
            LastFilePath = Folder;
            LastCompletePath = Path.Combine(Folder, LastFileName);
            return LastCompletePath;
        }

        public void CreateDirectoryIfNotExist()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(Folder))
                {
                    store.CreateDirectory(Folder);
                }
            }
        }
    }
}
