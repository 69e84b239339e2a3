/*
 * Contracts for an uploaded-videos response: UploadedVideos wraps timing, status, error and a
 * VideosGroup list of UploadedVideoDetails, each with an owner, a play count and thumbnails. Two
 * members of UploadedVideoDetails, SelectedThUrl and DateGap, carry no DataMember and are filled
 * by code after reading. UploadedItemOwner is a wider owner shape with plan flags and profile
 * URLs, and UploadedVideoThumbNails wraps the thumbnail list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.MyVideos
{
    #region Uploaded Videos

    [DataContract]
    public class UploadedVideos
    {
        [DataMember(Name = "generated_in")]
        public String GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public String Status { get; set; }

        [DataMember(Name = "videos")]
        public VideosGroup Videos { get; set; }

        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
    }

    [DataContract]
    public class VideosGroup
    {
        [DataMember(Name = "video")]
        public List<UploadedVideoDetails> Video { get; set; }
    }

    [DataContract]
    public class UploadedVideoDetails
    {
        /// <summary>
        /// Starts as an empty string, so DateGap never returns null.
        /// </summary>
        private string dateGap = String.Empty;

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }

        [DataMember(Name = "number_of_plays")]
        public string NumberOfPlays { get; set; }

        [DataMember(Name = "owner")]
        public OwnerItem Owner { get; set; }

        [DataMember(Name = "thumbnails")]
        public UploadedVideoThumbNails VideoThumbnails { get; set; }

        /// <summary>
        /// Not a DataMember; stays null until code sets it.
        /// </summary>
        public string SelectedThUrl { get; set; }

        public string DateGap
        {
            get { return dateGap; }
            // Null or empty values are ignored and the previous text is kept; for example, setting
            // '3 days' and then '' leaves '3 days'.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    dateGap = value;
                }
            }
        }
    }

    [DataContract]
    public class UploadedItemOwner
    {
        [DataMember(Name = "display_name")]
        public String Name { get; set; }

        [DataMember(Name = "id")]
        public String Id { get; set; }

        /// <summary>
        /// The plan flags stay strings as sent; nothing here turns them into booleans.
        /// </summary>
        [DataMember(Name = "is_plus")]
        public String IsPlus { get; set; }

        [DataMember(Name = "is_pro")]
        public String IsPro { get; set; }

        [DataMember(Name = "is_staff")]
        public String IsStaff { get; set; }

        [DataMember(Name = "profileurl")]
        public String ProfileUrl { get; set; }

        [DataMember(Name = "realname")]
        public String RealName { get; set; }

        [DataMember(Name = "username")]
        public String UserName { get; set; }

        [DataMember(Name = "videosurl")]
        public String VideosUrl { get; set; }
    }

    [DataContract]
    public class UploadedVideoThumbNails
    {
        /// <summary>
        /// Null when the key is missing.
        /// </summary>
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> Thumbnails { get; set; }
    }

    #endregion Uploaded Videos
}
