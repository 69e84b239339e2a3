using System.IO;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
    public class VideoThumbnailStaticJsonDeserializer : StaticJsonDeserializerBase<VideoThumbnail>
    {
        private static readonly VideoThumbnailStaticJsonDeserializer _instance = new VideoThumbnailStaticJsonDeserializer();

        public static VideoThumbnail Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static VideoThumbnail Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static VideoThumbnail Deserialize(JsonReader reader, char firstChar, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, firstChar, out overChar);
        }

        protected override void ReadProperty(VideoThumbnail entity, string propertyName, JsonReader reader, out char? overChar)
        {
            switch (propertyName)
            {
                case "HEIGHT":
                    this.ReadHeightValue(entity, reader, out overChar);
                    break;

                case "WIDTH":
                    this.ReadWidthValue(entity, reader, out overChar);
                    break;

                case "_CONTENT":
                    this.ReadContentValue(entity, reader, out overChar);
                    break;

                default:
                    reader.SkipItem(out overChar);
                    break;
            }
        }

        private void ReadHeightValue(VideoThumbnail entity, JsonReader reader, out char? overChar)
        {
                entity.Height = reader.ReadInteger(out overChar);
        }

        private void ReadWidthValue(VideoThumbnail entity, JsonReader reader, out char? overChar)
        {
                entity.Width = reader.ReadInteger(out overChar);
        }

        private void ReadContentValue(VideoThumbnail entity, JsonReader reader, out char? overChar)
        {
                entity.Content = reader.ReadString(out overChar);
        }
    }

    public class VideoThumbnailStaticJsonCollectionDeserializer : StaticJsonCollectionDeserializerBase<VideoThumbnail>
    {
        private static readonly VideoThumbnailStaticJsonCollectionDeserializer _instance = new VideoThumbnailStaticJsonCollectionDeserializer();

        public static VideoThumbnail[] Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static VideoThumbnail[] Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        protected override VideoThumbnail Read(JsonReader reader, char firstChar, out char? overChar)
        {
            return VideoThumbnailStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
        }
    }
}
