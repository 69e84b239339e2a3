/*
 * Contract for a key-value settings store and for file and directory operations in isolated
 * storage. The settings side can load, save, remove or clear entries, including only the keys that
 * start with a prefix. The file side reads and writes byte arrays.
 */
using System.Collections;

namespace Telnezo.Common.ServicesDefinition.IsolatedStorage
{
    public interface IIsolatedStorageService
    {
        void Clear();

        /// <summary>
        /// Removes only the entries whose keys begin with keyStartWith, unlike Clear.
        /// </summary>
        void ClearStorage(string keyStartWith);

        bool ContainsKey(string key);

        ICollection Keys { get; }

        object Load(string key);

        T Load<T>(string key);

        void Save(string key, object value);

        void Remove(string key);

        byte[] ReadFromFile(string filename);

        void RemoveFile(string filename);

        void SaveToFile(byte[] data, string filename);

        void CreateDirectory(string directoryName);

        void DeleteDirectory(string directoryName);

        bool FileExists(string filename);

        void ClearIsolatedStorageFiles();
    }
}
