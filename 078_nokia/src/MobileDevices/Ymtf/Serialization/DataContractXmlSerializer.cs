/*
 * Implements XmlSerializerBase with DataContractSerializer, turning objects into XML text and back
 * through UTF-8 bytes in memory streams.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Nokia.MobileDevices.Ymtf.Serialization
{
    public class DataContractXmlSerializer : XmlSerializerBase
    {
        public override string Serialize(object objectToSerialize)
        {
            // Serialization uses the object's runtime type, so a null object throws.
            DataContractSerializer sr = new DataContractSerializer(objectToSerialize.GetType());
            MemoryStream ms = new MemoryStream();
            sr.WriteObject(ms, objectToSerialize);
            byte[] req = ms.ToArray();
            ms.Close();

            return Encoding.UTF8.GetString(req, 0, req.Length);
        }

        public override T Deserialize<T>(string xmlString)
        {
            // Deserialization uses T, so the XML root must match T's data contract or ReadObject
            // throws.
            DataContractSerializer ser = new DataContractSerializer(typeof(T));
            MemoryStream strmIn = new MemoryStream(Encoding.UTF8.GetBytes(xmlString));
            T result = (T) ser.ReadObject(strmIn);
            return result;
        }
    }
}
