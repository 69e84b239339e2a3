using System;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Nokia.Maps.OneWorld.Venue.Helpers
{
    /// <summary>
    /// HTTP requests of the venue services and the JSON files they are cached in.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// Asks for the headers only (HEAD).
        /// </summary>
        public static IAsyncResult BeginGetHeadersResponce(HttpWebRequest request, AsyncCallback callback, object state)
        {
            request.Method = "HEAD";
            return request.BeginGetResponse(callback, state);
        }

        /// <summary>
        /// Asks for the body, gzip-compressed if the server can.
        /// </summary>
        public static IAsyncResult BeginGetZippedResponce(HttpWebRequest request, AsyncCallback callback, object state)
        {
            request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
            return request.BeginGetResponse(callback, state);
        }

        /// <summary>
        /// The response body, unzipped when it came gzip-compressed, as a seekable stream at its start.
        /// </summary>
        public static Stream GetZippedResponseStream(HttpWebResponse response)
        {
            var result = new MemoryStream();
            using (var body = response.GetResponseStream())
            {
                var gzipped = string.Equals(response.Headers[HttpResponseHeader.ContentEncoding], "gzip", StringComparison.OrdinalIgnoreCase);
                using (var source = gzipped ? new GZipStream(body, CompressionMode.Decompress) : body)
                {
                    source.CopyTo(result);
                }
            }
            result.Position = 0;
            return result;
        }

        public static T DeserializeJson<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// As DeserializeJson, but unreadable JSON gives the type's default.
        /// </summary>
        public static T SafelyDeserializeJson<T>(Stream stream)
        {
            try
            {
                return DeserializeJson<T>(stream);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static Stream SerializeJson(object value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
        }

        /// <summary>
        /// Writes the JSON stream to the file in the app's isolated store, replacing it.
        /// </summary>
        public static void SaveToJsonFile(Stream jsonStream, string fileName)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile(fileName, FileMode.Create))
            {
                jsonStream.CopyTo(file);
            }
        }

        /// <summary>
        /// Reads the file from the app's isolated store; a missing or unreadable file gives the type's default.
        /// </summary>
        public static T LoadFromJsonFile<T>(string fileName)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(fileName))
                {
                    return default(T);
                }
                using (var file = store.OpenFile(fileName, FileMode.Open))
                {
                    return SafelyDeserializeJson<T>(file);
                }
            }
        }
    }
}
