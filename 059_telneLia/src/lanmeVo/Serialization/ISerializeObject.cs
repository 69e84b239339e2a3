/*
 * Contract for turning an object into an object array and building an object back from one.
 */
namespace lanmeVo.Serialization
{
    public interface ISerializeObject
    {
        object[] Serialize(object target);
        object Deserialize(object[] data);
    }
}
