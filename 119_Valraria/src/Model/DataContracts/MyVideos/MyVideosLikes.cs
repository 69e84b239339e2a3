/*
 * Contracts for a liked-videos response. MyVideoLikes is the envelope with timing, status and
 * error, and MyVideoLikesGroup holds the video list. Each MyVideoLikesDetails carries text fields,
 * a play count, an owner and a thumbnail list. SelectedThUrl is the only member filled by code
 * rather than JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.MyVideos
{
    #region My Liked Videos

    [DataContract]
    public class MyVideoLikes
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "videos")]
        public MyVideoLikesGroup Videos { get; set; }

        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
    }

    [DataContract]
    public class MyVideoLikesGroup
    {
        [DataMember(Name = "video")]
        public List<MyVideoLikesDetails> Video { get; set; }
    }

    [DataContract]
    public class MyVideoLikesDetails
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }

        [DataMember(Name = "thumbnails")]
        public MyVideoLikesThumbNails VideoThumbnails { get; set; }

        /// <summary>
        /// Lacks DataMember, so deserialization leaves it null until code assigns it.
        /// </summary>
        public string SelectedThUrl { get; set; }

        /// <summary>
        /// Kept as a string, so no numeric parsing or formatting happens here.
        /// </summary>
        [DataMember(Name = "number_of_plays")]
        public string NumberOfPlays { get; set; }

        [DataMember(Name = "owner")]
        public OwnerItem Owner { get; set; }
    }

    [DataContract]
    public class MyVideoLikesThumbNails
    {
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> Thumbnails { get; set; }
    }

    #endregion My Liked Videos
}
