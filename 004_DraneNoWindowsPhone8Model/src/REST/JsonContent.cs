/*
 * Wraps a value of type T as JSON content. WriteToStream serializes Content as indented JSON
 * through SerializationHelper. ReadFromStream replaces Content with the value deserialized from
 * the stream. ContentType is always application/json, and Dispose has nothing to release.
 */
using System.IO;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public class JsonContent<T> : IContent
    {
        public T Content 
        { 
            get; 
            set; 
        }

        public JsonContent()
        {
        }

        public JsonContent(T content)
        {
            this.Content = content;
        }

        public void WriteToStream(Stream stream)
        {
            SerializationHelper.SerializeJsonToStream(stream, this.Content, null, Formatting.Indented);
        }

        public void ReadFromStream(Stream stream)
        {
            this.Content = SerializationHelper.DeserializeJsonFromStream<T>(stream, null);
        }

        public string ContentType 
        {
            get { return "application/json"; }
        }

        public void Dispose()
        {
        }
    }
}
