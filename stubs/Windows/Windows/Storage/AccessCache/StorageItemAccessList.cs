// Stand-in for the phone's Windows.Storage.AccessCache.StorageItemAccessList (Windows Runtime): files the app may
// open again later by token. The list is a text file under the app's data root, one "token<TAB>path" a line.
using System;
using System.IO;
using Windows.Foundation;

namespace Windows.Storage.AccessCache
{
    public sealed class StorageItemAccessList
    {
        private readonly string _fileName;

        internal StorageItemAccessList(string fileName)
        {
            _fileName = fileName;
        }

        public IAsyncOperation<StorageFile> GetFileAsync(string token)
        {
            return StorageItem.Run(() =>
            {
                string listPath = Path.Combine(AppDataLocation.Root, _fileName);
                string[] lines = File.Exists(listPath) ? File.ReadAllLines(listPath) : new string[0];
                foreach (string line in lines)
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length == 2 && fields[0] == token)
                    {
                        if (!File.Exists(fields[1]))
                        {
                            throw new FileNotFoundException("The file of the token does not exist.", fields[1]);
                        }
                        return new StorageFile(fields[1]);
                    }
                }
                throw new ArgumentException("The token is not in the list: " + token);
            });
        }
    }
}
