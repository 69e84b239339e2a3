using System.IO;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
    public class VideoStaticJsonDeserializer : StaticJsonDeserializerBase<Video>
    {

        private static readonly VideoStaticJsonDeserializer _instance = new VideoStaticJsonDeserializer();

        public static Video Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static Video Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static Video Deserialize(JsonReader reader, char firstChar, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, firstChar, out overChar);
        }

        protected override void ReadProperty(Video entity, string propertyName, JsonReader reader, out char? overChar)
        {
            switch (propertyName)
            {
                case "ID":
                    this.ReadIdValue(entity, reader, out overChar);
                    break;

                case "TITLE":
                    this.ReadTitleValue(entity, reader, out overChar);
                    break;

                case "DESCRIPTION":
                    this.ReadDescriptionValue(entity, reader, out overChar);
                    break;

                case "USER_NAME":
                    this.ReadUsernameValue(entity, reader, out overChar);
                    break;

                case "THUMBNAIL_LARGE":
                    this.ReadThumbnailUrlValue(entity, reader, out overChar);
                    break;

                case "THUMBNAILS":
                    this.ReadThumbnailsValue(entity, reader, out overChar);
                    break;

                case "NUMBER_OF_LIKES":
                    this.ReadLikes1Value(entity, reader, out overChar);
                    break;

                case "STATS_NUMBER_OF_LIKES":
                    this.ReadLikes2Value(entity, reader, out overChar);
                    break;

                case "NUMBER_OF_COMMENTS":
                    this.ReadComments1Value(entity, reader, out overChar);
                    break;

                case "STATS_NUMBER_OF_COMMENTS":
                    this.ReadComments2Value(entity, reader, out overChar);
                    break;

                default:
                    reader.SkipItem(out overChar);
                    break;
            }
        }

        private void ReadIdValue(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Id = reader.ReadLong(out overChar);
        }

        private void ReadTitleValue(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Title = reader.ReadString(out overChar);
        }

        private void ReadDescriptionValue(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Description = reader.ReadString(out overChar);
        }

        private void ReadUsernameValue(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Username = reader.ReadString(out overChar);
        }

        private void ReadThumbnailUrlValue(Video entity, JsonReader reader, out char? overChar)
        {
                entity.ThumbnailUrl = reader.ReadString(out overChar);
        }

        private void ReadThumbnailsValue(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Thumbnails = ThumbnailWrapperStaticJsonDeserializer.Deserialize(reader, out overChar);
        }

        private void ReadLikes1Value(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Likes1 = reader.ReadNullableLong(out overChar);
        }

        private void ReadLikes2Value(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Likes2 = reader.ReadNullableLong(out overChar);
        }

        private void ReadComments1Value(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Comments1 = reader.ReadNullableLong(out overChar);
        }

        private void ReadComments2Value(Video entity, JsonReader reader, out char? overChar)
        {
                entity.Comments2 = reader.ReadNullableLong(out overChar);
        }
    }

    public class VideoStaticJsonCollectionDeserializer : StaticJsonCollectionDeserializerBase<Video>
    {
        private static readonly VideoStaticJsonCollectionDeserializer _instance = new VideoStaticJsonCollectionDeserializer();

        public static Video[] Deserialize(Stream stream)
        {
            JsonReader reader = new JsonReader(stream);
            char? overChar;
            return _instance.BaseDeserialize(reader, out overChar);
        }

        public static Video[] Deserialize(JsonReader reader, out char? overChar)
        {
            return _instance.BaseDeserialize(reader, out overChar);
        }

        protected override Video Read(JsonReader reader, char firstChar, out char? overChar)
        {
            return VideoStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
        }
    }
}
