/*
 * Data contracts for a videos reply: the envelope with generation time, status, and either a list
 * of videos or error info. Each video nests its owner, tags, URLs, thumbnails and subscription
 * info, and exposes its thumbnails as a plain array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class VideosDetail
    {
        #region PROPERTIES
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        /// <summary>
        /// One entry per video in the reply.
        /// </summary>
        [DataMember(Name = "video")]
        public List<Videos> Videos { get; set; }
        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
        #endregion
    }

    [DataContract]
    public class Videos
    {
        #region PROPERTIES
        /// <summary>
        /// Holds the "embed_privacy" value despite the property's name.
        /// </summary>
        [DataMember(Name = "embed_privacy")]
        public string VideosPerPage { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "is_hd")]
        public string IsHD { get; set; }

        [DataMember(Name = "is_like")]
        public string IsLike { get; set; }

        /// <summary>
        /// Unlike the string flags is_hd and is_like, this one is read as an int.
        /// </summary>
        [DataMember(Name = "is_transcoding")]
        public int IsTransCoding { get; set; }

        [DataMember(Name = "license")]
        public string License { get; set; }

        [DataMember(Name = "privacy")]
        public string Privacy { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }

        [DataMember(Name = "modified_date")]
        public string ModifiedDate { get; set; }

        /// <summary>
        /// Counts are read as ints and left at 0 when the reply omits them.
        /// </summary>
        [DataMember(Name = "number_of_likes")]
        public int NumberOfLikes { get; set; }

        [DataMember(Name = "number_of_plays")]
        public int NumberOfPlays { get; set; }

        [DataMember(Name = "number_of_comments")]
        public int NumberOfComments { get; set; }

        [DataMember(Name = "width")]
        public int Width { get; set; }

        [DataMember(Name = "height")]
        public int Height { get; set; }

        /// <summary>
        /// A double, so fractional durations are kept.
        /// </summary>
        [DataMember(Name = "duration")]
        public double Duration { get; set; }

        [DataMember(Name = "owner")]
        public OwnerItem Owner { get; set; }

        [DataMember(Name = "tags")]
        public Tags Tags { get; set; }

        [DataMember(Name = "urls")]
        public Urls Urls { get; set; }

        [DataMember(Name = "thumbnails")]
        public VideoThumbNails VideoThumbnails { get; set; }

        [DataMember(Name = "subscription")]
        public Subscription Subscription { get; set; }

        /// <summary>
        /// Each read builds a new array. A missing thumbnails object gives an empty array, but an
        /// object without a thumbnail list makes the ToArray call throw a NullReferenceException.
        /// </summary>
        public ThumbnailItem[] Thumbnails
        {
            get
            {
                return VideoThumbnails == null ? Enumerable.Empty<ThumbnailItem>().ToArray() : VideoThumbnails.Thumbnails.ToArray();
            }
        }
        #endregion
    }

    /// <summary>
    /// Wrapper matching the reply's nesting, where the tag list sits under "tag".
    /// </summary>
    [DataContract]
    public class Tags
    {
        [DataMember(Name = "tag")]
        public List<TagItem> TagItems { get; set; }
    }

    /// <summary>
    /// Wrapper whose "url" member holds the video's URL entries.
    /// </summary>
    [DataContract]
    public class Urls
    {
        [DataMember(Name = "url")]
        public List<UrlItem> UrlItems { get; set; }
    }

    /// <summary>
    /// Same shape as ThumbNailsInfo, used for thumbnails nested inside a video.
    /// </summary>
    [DataContract]
    public class VideoThumbNails
    {
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> Thumbnails { get; set; }
    }

    /// <summary>
    /// Subscription details attached to a video; all four fields stay as raw strings.
    /// </summary>
    [DataContract]
    public class Subscription
    {
        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "subject")]
        public string Subject { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}
