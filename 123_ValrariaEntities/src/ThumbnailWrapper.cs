/*
 * Maps a JSON thumbnail list, where each entry carries pixel height, width and a content string
 * read from the "_content" key.
 */
using Newtonsoft.Json;

namespace Valraria.Entities
{
    public class VideoThumbnail
    {
        [JsonProperty( PropertyName = "height" )]
        public int Height { get; set; }

        [JsonProperty( PropertyName = "width" )]
        public int Width { get; set; }

        [JsonProperty( PropertyName = "_content" )]
        public string Content { get; set; }
    }

    public class ThumbnailWrapper
    {
        [JsonProperty( PropertyName = "thumbnail" )]
        public VideoThumbnail[] Thumbnails { get; set; }
    }
}
