// Replaces Sterling's IsolatedStorageDriver: keeps each saved object as a file
// BASEPATH/database/table/key in the app's isolated storage.
using System.IO;
using System.IO.IsolatedStorage;
using Wintellect.Sterling.Database;

namespace Wintellect.Sterling.IsolatedStorage
{
    public class IsolatedStorageDriver : ISterlingDriver
    {
        private readonly string _basePath;

        public IsolatedStorageDriver(string basePath)
        {
            _basePath = basePath;
        }

        public void Save(string database, string table, string key, string content)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var folder = _basePath + database + "/" + table;
                store.CreateDirectory(folder);
                using (var writer = new StreamWriter(store.CreateFile(folder + "/" + key)))
                {
                    writer.Write(content);
                }
            }
        }

        public string Load(string database, string table, string key)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var path = _basePath + database + "/" + table + "/" + key;
                if (!store.FileExists(path))
                {
                    return null;
                }
                using (var reader = new StreamReader(store.OpenFile(path, FileMode.Open)))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
