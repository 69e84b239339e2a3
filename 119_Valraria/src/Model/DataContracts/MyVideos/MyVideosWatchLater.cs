/*
 * Contracts for a watch-later video listing, with the same shape as the liked-videos contracts.
 * MyVideosWatchLater is the envelope with timing, status and error, and MyVideosWLVideos holds the
 * list. Each MyVideosWLVideoDetails has text fields, a play count, an owner and thumbnails.
 * SelectedThUrl is not read from JSON and is set by code.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.MyVideos
{
    #region Videos Added To Watch Later

    [DataContract]
    public class MyVideosWatchLater
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "videos")]
        public MyVideosWLVideos Videos { get; set; }

        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
    }

    [DataContract]
    public class MyVideosWLVideos
    {
        [DataMember(Name = "video")]
        public List<MyVideosWLVideoDetails> Video { get; set; }
    }

    [DataContract]
    public class MyVideosWLVideoDetails
    {
        [DataMember(Name = "Id")]
        public string VideoID { get; set; }

        [DataMember(Name = "title")]
        public string VideoTitle { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }

        [DataMember(Name = "thumbnails")]
        public MyVideosWLThumbnails Thumbnail { get; set; }

        /// <summary>
        /// Without DataMember, the contract serializer neither reads nor writes it.
        /// </summary>
        public string SelectedThUrl { get; set; }

        [DataMember(Name = "number_of_plays")]
        public string NumberOfPlays { get; set; }

        [DataMember(Name = "owner")]
        public OwnerItem Owner { get; set; }
    }

    [DataContract]
    public class MyVideosWLThumbnails
    {
        /// <summary>
        /// Null when the 'thumbnail' key is absent, so check it before taking an item.
        /// </summary>
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> WLThumbnails { get; set; }
    }

    #endregion Videos Added To Watch Later
}
