using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;

namespace Telnezo.Api.Cache
{
    /// <summary>A stream kept as the isolated-storage file named by its key.</summary>
    public class StreamSaveData
    {
        public async Task SaveStream(Stream value, string key)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.CreateFile(key))
            {
                await value.CopyToAsync(file);
            }
        }

        public Task<Stream> LoadStream(string key)
        {
            return Task.FromResult(IsolatedStorageCacheProvider.GetStreamSync(key));
        }

        public Task<DateTimeOffset> GetFileModification(string key)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return Task.FromResult(store.GetLastWriteTime(key));
            }
        }
    }
}
