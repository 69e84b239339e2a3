/*
 * Storage contracts: a string key-value store that can load, save, clear and return every pair,
 * and a serializer that reads objects from streams and writes them to streams.
 */
using System.Collections.Generic;
using System.IO;

namespace Cysarex.Mobile.Analytics.Storage.FileSystem
{
    public interface IWTKVPController
    {
        string LoadKey(string key);
        void SaveKey(string key, string value);
        void Clear();
        Dictionary<string, string> GetAllKeyValues();
    }
}

namespace Cysarex.Mobile.Analytics.Storage.Serialization
{
    public interface IWTSerializer
    {
        object ReadObject(Stream FileStream);
        void WriteObject(Stream FileStream, object ToSave);
    }
}
