/*
 * Abstract contract for converting objects to XML strings and back.
 */
namespace Nokia.MobileDevices.Ymtf.Serialization
{
    public abstract class XmlSerializerBase
    {
        public abstract string Serialize(object objectToSerialize);
        public abstract T Deserialize<T>(string xmlString);
    }
}
