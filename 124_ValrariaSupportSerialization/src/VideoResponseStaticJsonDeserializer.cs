using System.IO;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
    public class VideoResponseStaticJsonDeserializer : StaticJsonDeserializerBase<VideoResponse>
    {
        private static readonly VideoResponseStaticJsonDeserializer _instance = new VideoResponseStaticJsonDeserializer();

        public static VideoResponse Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static VideoResponse Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static VideoResponse Deserialize(JsonReader reader, char firstChar, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, firstChar, out overChar);
        }

        protected override void ReadProperty(VideoResponse entity, string propertyName, JsonReader reader, out char? overChar)
        {
            switch (propertyName)
            {
                case "VIDEOS":
                    this.ReadVideoValue(entity, reader, out overChar);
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

        private void ReadVideoValue(VideoResponse entity, JsonReader reader, out char? overChar)
        {
                entity.Video = VideoWrapperStaticJsonDeserializer.Deserialize(reader, out overChar);
        }

        private void ReadGeneratedInValue(VideoResponse entity, JsonReader reader, out char? overChar)
        {
                entity.GeneratedIn = reader.ReadString(out overChar);
        }

        private void ReadStatusValue(VideoResponse entity, JsonReader reader, out char? overChar)
        {
                entity.Status = reader.ReadString(out overChar);
        }

        private void ReadErrorValue(VideoResponse entity, JsonReader reader, out char? overChar)
        {
                entity.Error = ValrariaErrorStaticJsonDeserializer.Deserialize(reader, out overChar);
        }
    }

    public class VideoResponseStaticJsonCollectionDeserializer : StaticJsonCollectionDeserializerBase<VideoResponse>
    {
        private static readonly VideoResponseStaticJsonCollectionDeserializer _instance = new VideoResponseStaticJsonCollectionDeserializer();

        public static VideoResponse[] Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static VideoResponse[] Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        protected override VideoResponse Read(JsonReader reader, char firstChar, out char? overChar)
        {
            return VideoResponseStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
        }
    }
}
