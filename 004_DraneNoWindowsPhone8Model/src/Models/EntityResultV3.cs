/*
 * Activity result that wraps one entity and extends the inherited binary format. Write emits the
 * base fields and then the entity, and Read must consume them in that same order. The static
 * helper builds a success result around a given entity.
 */
using System.IO;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    [XmlRoot(ElementName = "Result")]
    public class EntityResultV3<TEntity> : ActivityResultV3 where TEntity : IBinarySerializable, new()
    {
        [DataMember, JsonProperty, XmlElement]
        public TEntity Entity { get; set; }

        public override void Write(System.IO.BinaryWriter writer, int schemaVersion)
        {
            base.Write(writer, schemaVersion);
            writer.Write(Entity, schemaVersion);
        }

        public override void Read(System.IO.BinaryReader reader, ref int schemaVersion)
        {
            base.Read(reader, ref schemaVersion);

            // Replaces the caller's version with the SchemaVersion member, so the entity read and
            // the caller both use it. Below 1 the entity is not read and keeps its current value.
            schemaVersion = SchemaVersion;

            if (schemaVersion >= 1)
            {
                Entity = reader.Read<TEntity>(schemaVersion);
            }
        }
    }

    public static class EntityResultV3
    {
        public static EntityResultV3<TResult> Create<TResult>(TResult result) where TResult : IBinarySerializable, new()
        {
            return new EntityResultV3<TResult>()
            {
                ResultCode = EnumResultCode.Success, 
                Entity = result
            };
     
        }
    }
}
