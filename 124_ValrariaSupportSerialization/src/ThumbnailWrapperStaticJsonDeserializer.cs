using System.IO;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
    public class ThumbnailWrapperStaticJsonDeserializer : StaticJsonDeserializerBase<ThumbnailWrapper>
    {
        private static readonly ThumbnailWrapperStaticJsonDeserializer _instance = new ThumbnailWrapperStaticJsonDeserializer();

        public static ThumbnailWrapper Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static ThumbnailWrapper Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static ThumbnailWrapper Deserialize(JsonReader reader, char firstChar, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, firstChar, out overChar);
        }

        protected override void ReadProperty(ThumbnailWrapper entity, string propertyName, JsonReader reader, out char? overChar)
        {
            switch (propertyName)
            {
                case "THUMBNAIL":
                    this.ReadThumbnailsValue(entity, reader, out overChar);
                    break;

                default:
                    reader.SkipItem(out overChar);
                    break;
            }
        }

        private void ReadThumbnailsValue(ThumbnailWrapper entity, JsonReader reader, out char? overChar)
        {
                entity.Thumbnails = VideoThumbnailStaticJsonCollectionDeserializer.Deserialize(reader, out overChar);
        }
    }

    public class ThumbnailWrapperStaticJsonCollectionDeserializer : StaticJsonCollectionDeserializerBase<ThumbnailWrapper>
    {
        private static readonly ThumbnailWrapperStaticJsonCollectionDeserializer _instance = new ThumbnailWrapperStaticJsonCollectionDeserializer();

        public static ThumbnailWrapper[] Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static ThumbnailWrapper[] Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        protected override ThumbnailWrapper Read(JsonReader reader, char firstChar, out char? overChar)
        {
            return ThumbnailWrapperStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
        }
    }
}
