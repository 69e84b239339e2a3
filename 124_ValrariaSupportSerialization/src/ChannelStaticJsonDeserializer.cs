using System.IO;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
    public class ChannelStaticJsonDeserializer : StaticJsonDeserializerBase<Channel>
    {
        private static readonly ChannelStaticJsonDeserializer _instance = new ChannelStaticJsonDeserializer();

        public static Channel Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static Channel Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static Channel Deserialize(JsonReader reader, char firstChar, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, firstChar, out overChar);
        }

        protected override void ReadProperty(Channel entity, string propertyName, JsonReader reader, out char? overChar)
        {
            switch (propertyName)
            {
                case "ID":
                    this.ReadIdValue(entity, reader, out overChar);
                    break;

                case "NAME":
                    this.ReadNameValue(entity, reader, out overChar);
                    break;

                default:
                    reader.SkipItem(out overChar);
                    break;
            }
        }

        private void ReadIdValue(Channel entity, JsonReader reader, out char? overChar)
        {
                entity.Id = reader.ReadLong(out overChar);
        }

        private void ReadNameValue(Channel entity, JsonReader reader, out char? overChar)
        {
                entity.Name = reader.ReadString(out overChar);
        }
    }

    public class ChannelStaticJsonCollectionDeserializer : StaticJsonCollectionDeserializerBase<Channel>
    {
        private static readonly ChannelStaticJsonCollectionDeserializer _instance = new ChannelStaticJsonCollectionDeserializer();

        public static Channel[] Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static Channel[] Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        protected override Channel Read(JsonReader reader, char firstChar, out char? overChar)
        {
            return ChannelStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
        }
    }
}
