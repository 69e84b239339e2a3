using System.IO;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
    public class ChannelResponseStaticJsonDeserializer : StaticJsonDeserializerBase<ChannelResponse>
    {
        private static readonly ChannelResponseStaticJsonDeserializer _instance = new ChannelResponseStaticJsonDeserializer();

        public static ChannelResponse Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static ChannelResponse Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static ChannelResponse Deserialize(JsonReader reader, char firstChar, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, firstChar, out overChar);
        }

        protected override void ReadProperty(ChannelResponse entity, string propertyName, JsonReader reader, out char? overChar)
        {
            switch (propertyName)
            {
                case "CHANNEL":
                    this.ReadChannelValue(entity, reader, out overChar);
                    break;

                case "GENERATED_IN":
                    this.ReadGeneratedInValue(entity, reader, out overChar);
                    break;

                case "STAT":
                    this.ReadStatusValue(entity, reader, out overChar);
                    break;

                case "ERR":
                    this.ReadErrorValue(entity, reader, out overChar);
                    break;

                default:
                    reader.SkipItem(out overChar);
                    break;
            }
        }

        private void ReadChannelValue(ChannelResponse entity, JsonReader reader, out char? overChar)
        {
                entity.Channel = ChannelStaticJsonDeserializer.Deserialize(reader, out overChar);
        }

        private void ReadGeneratedInValue(ChannelResponse entity, JsonReader reader, out char? overChar)
        {
                entity.GeneratedIn = reader.ReadString(out overChar);
        }

        private void ReadStatusValue(ChannelResponse entity, JsonReader reader, out char? overChar)
        {
                entity.Status = reader.ReadString(out overChar);
        }

        private void ReadErrorValue(ChannelResponse entity, JsonReader reader, out char? overChar)
        {
                entity.Error = ValrariaErrorStaticJsonDeserializer.Deserialize(reader, out overChar);
        }
    }

    public class ChannelResponseStaticJsonCollectionDeserializer : StaticJsonCollectionDeserializerBase<ChannelResponse>
    {
        private static readonly ChannelResponseStaticJsonCollectionDeserializer _instance = new ChannelResponseStaticJsonCollectionDeserializer();

        public static ChannelResponse[] Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static ChannelResponse[] Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        protected override ChannelResponse Read(JsonReader reader, char firstChar, out char? overChar)
        {
            return ChannelResponseStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
        }
    }
}
