/*
 * Wraps a value of type T as IContent: WriteToStream serializes it to the stream as indented JSON,
 * ReadFromStream replaces it with JSON read back, and the content type is always application/json.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Raldavan.Common.Serialization;

namespace Raldavan.Common.Drawing
{
    public class JsonContent<T> : IContent
    {
        public T Content { get; set; }

        public JsonContent() { }

        public JsonContent(T content) {
            this.Content = content;
        }

        public void WriteToStream(Stream stream)
        {
            stream.SerializeJsonToStream(Content, format: Formatting.Indented);
        }

        public void ReadFromStream(Stream stream) { 
            // Overwrites Content with the deserialized value instead of merging into it.
            this.Content = stream.DeserializeJsonFromStream<T>();
        }

        public string ContentType
        {
            get
            {
                return "application/json";
            }         
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
