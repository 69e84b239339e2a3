using System;
using System.IO;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;

namespace Raldavan.Common.Serialization
{
    internal static class SerializationHelper
    {
        public static void SerializeJsonToStream<T>(this Stream stream, T value, Action<JsonSerializerSettings> configSettings = null, Formatting format = Formatting.None)
        {
            var writer = new StreamWriter(stream);
            JsonSerializer.Create(Settings(configSettings)).Serialize(new JsonTextWriter(writer) { Formatting = format }, value);
            writer.Flush();
        }

        public static T DeserializeJsonFromStream<T>(this Stream stream, Action<JsonSerializerSettings> configSettings = null)
        {
            using (var reader = new JsonTextReader(new StreamReader(stream)))
            {
                return JsonSerializer.Create(Settings(configSettings)).Deserialize<T>(reader);
            }
        }

        private static JsonSerializerSettings Settings(Action<JsonSerializerSettings> configSettings)
        {
            var settings = new JsonSerializerSettings();
            if (configSettings != null)
                configSettings(settings);
            return settings;
        }

        /// <summary>
        /// Writes the text to the file at the path in the app's isolated storage.
        /// </summary>
        public static void SaveText(string text, string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile(path, FileMode.Create)))
            {
                writer.Write(text);
            }
        }

        public static string LoadText(string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var reader = new StreamReader(store.OpenFile(path, FileMode.Open)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
