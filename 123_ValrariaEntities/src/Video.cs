/*
 * Video record deserialized from JSON, with computed properties that merge alternative keys for
 * likes and comments and pick a thumbnail URL.
 */
using Newtonsoft.Json;
using System;

namespace Valraria.Entities
{
    public class Video
    {
        [JsonProperty( PropertyName = "id" )]
        public Int64 Id { get; set; }

        [JsonProperty( PropertyName = "title" )]
        public string Title { get; set; }

        [JsonProperty( PropertyName = "description" )]
        public string Description { get; set; }

        [JsonProperty( PropertyName = "user_name" )]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "thumbnail_large")]
        public string ThumbnailUrl { get; set; }

        [JsonProperty(PropertyName = "thumbnails")]
        public ThumbnailWrapper Thumbnails { get; set; }

        /// <summary>
        /// Likes and comments can each arrive under one of two keys, so both keys are nullable and
        /// are merged below.
        /// </summary>
        [JsonProperty( PropertyName = "number_of_likes" )]
        public Int64? Likes1 { get; set; }

        [JsonProperty( PropertyName = "stats_number_of_likes" )]
        public Int64? Likes2 { get; set; }

        [JsonProperty( PropertyName = "number_of_comments" )]
        public Int64? Comments1 { get; set; }

        [JsonProperty( PropertyName = "stats_number_of_comments" )]
        public Int64? Comments2 { get; set; }

        public Int64 Likes
        {
            get
            {
                // The first non-null value wins: with number_of_likes absent and
                // stats_number_of_likes 5 the result is 5, and with both absent it is 0.
                return Likes1 ?? Likes2 ?? 0;
            }
        }

        public Int64 Comments
        {
            get
            {
                // Uses the same order as Likes: the unprefixed key first, then the stats_ key,
                // then 0.
                return Comments1 ?? Comments2 ?? 0;
            }
        }

        public string GetVideoThumbnail
        {
            get
            {
                // Without a "thumbnail_large" URL, the content of the second thumbnail entry
                // (index 1) is returned instead.
                if (string.IsNullOrEmpty(ThumbnailUrl))
                {
                    return Thumbnails.Thumbnails[1].Content;
                }
                return ThumbnailUrl;
            }
        }
    }
}
