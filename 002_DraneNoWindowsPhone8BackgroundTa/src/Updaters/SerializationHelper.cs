using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Resources;

namespace DraneNo.WindowsPhone8.BackgroundTask.Updaters
{
    /// <summary>
    /// Helper class for serialization values
    /// </summary>
    public class SerializationHelper
    {
        /// <summary>
        /// Method to deserialize the JSON file and store it into the apporpriate object. Used when reading data from Isolatedstorage
        /// </summary>
        /// <typeparam name="T">Object to store the deserialized values</typeparam>
        /// <param name="filename">File Name</param>
        public static T DeserializeJsonFromIsoStoreAsync<T>(string filename)
        {
            // The "Async" in the name is not borne out: the read runs synchronously and the stream
            // is closed once deserialization returns or throws.
            using (Stream stream = Raldavan.Common.IO.StorageHelper.OpenFromIsoStore(filename))
            {
                return DeserializeJsonFromStream<T>(stream);
            }
        }

        /// <summary>
        /// Deserialize the JSON file and store it into the apporpriate object
        /// </summary>
        /// <typeparam name="T">Object to store the deserialized values</typeparam>
        /// <param name="json">JSON Stream</param>
        private static T DeserializeJsonFromStream<T>(Stream json)
        {
            // The whole type graph is read by DataContractJsonSerializer, so T's members must be
            // serializable by it; malformed JSON throws rather than returning a default.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T DeserializeJsonFromResourceAsync<T>(string url, UriKind urlKind) where T : class
        {
            Uri uri = new Uri(url, urlKind);
            return DeserializeJsonFromResourceAsync<T>(uri);
        }

        public static T DeserializeJsonFromResourceAsync<T>(Uri uri) where T : class
        {
            // GetResourceStream returns null when the packaged resource is not found, so reading
            // info.Stream then throws instead of yielding null.
            StreamResourceInfo info = Application.GetResourceStream(uri);
            using (Stream stream = info.Stream)
            {
                return SerializationHelper.DeserializeJsonFromStream<T>(stream);
            }
        }

        public static void SerializeJsonToIsoStore<T>(string path, T obj) where T : class
        {
            using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create truncates an existing file, so a failed write can leave the
                // previous content already gone.
                using (var stream = isoFile.OpenFile(path, System.IO.FileMode.Create))
                {
                    SerializationHelper.SerializeJsonToStream<T>(stream, obj);
                }
            }
        }

        private static void SerializeJsonToStream<T>(Stream stream, T data)
        {
            JsonConvert.SerializeObject<T>(stream, data);
        }

        /// <summary>
        /// Runs synchronously; the name only mirrors the read counterpart.
        /// </summary>
        public static void SerializeJsonToIsoStoreAsync<T>(string path, T obj) where T : class
        {
            SerializationHelper.SerializeJsonToIsoStore<T>(path, obj);
        }
    }

    public class JsonConvert
    {
        public static T DeserializeObject<T>(Stream json)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            return (T)ser.ReadObject(json);
        }

        public static void SerializeObject<T>(Stream stream, T data)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            ser.WriteObject(stream, data);
        }

        public static T DeserializeObject<T>(String json)
        {
            // The string is encoded as UTF-8 into memory first because the serializer reads only
            // from streams; without a byte-order mark, which the serializer does not read.
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(ms, new System.Text.UTF8Encoding(false)))
                {
                    sw.Write(json);
                    sw.Flush();
                    // Rewind after writing, otherwise the serializer would start reading at the
                    // end and find no data.
                    ms.Position = 0;
                    return JsonConvert.DeserializeObject<T>(ms);
                }
            }
        }
    }

}
