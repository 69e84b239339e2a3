using System.IO;
using System.Xml.Serialization;

namespace Alrovia.Foundation.IO
{
    /// <summary>
    /// An object as XML in a stream and back.
    /// </summary>
    public static class XmlSerializerHelper
    {
        public static Stream Serialize<T>(T value)
        {
            MemoryStream stream = new MemoryStream();
            new XmlSerializer(typeof(T)).Serialize(stream, value);
            stream.Position = 0;
            return stream;
        }

        public static T Deserialize<T>(Stream stream)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
