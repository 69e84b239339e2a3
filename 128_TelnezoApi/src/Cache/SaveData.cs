using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Telnezo.Api.Cache
{
    /// <summary>A value kept as JSON in the isolated-storage file named by its key.</summary>
    public class SaveData<T> where T : class
    {
        public Task Save(T value, string key)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.CreateFile(key)))
            {
                writer.Write(JsonConvert.SerializeObject(value));
            }
            return Task.CompletedTask;
        }

        public Task<T> Load(string key)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(key))
                {
                    return Task.FromResult<T>(null);
                }
                using (var reader = new StreamReader(store.OpenFile(key, FileMode.Open, FileAccess.Read)))
                {
                    return Task.FromResult(JsonConvert.DeserializeObject<T>(reader.ReadToEnd()));
                }
            }
        }
    }
}
