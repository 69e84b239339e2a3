/*
 * Describes a group's video listing as nested contracts. GroupVideos is the response envelope with
 * timing, status and error. GroupVideosDetails carries the total count and the list, and each
 * GroupVideoItem links to its owner and its thumbnail list. Data flows one way, from JSON into
 * these objects, except for SelectedThumbnailUrl, which code fills after reading.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Group
{
    #region Group Videos DataContracts

    [DataContract]
    public class GroupVideos
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "videos")]
        public GroupVideosDetails Videos { get; set; }

        [DataMember(Name = "err")]
        public Error GroupError { get; set; }
    }

    [DataContract]
    public class GroupVideosDetails
    {
        /// <summary>
        /// Parsed as an int, unlike the string counts in sibling contracts; nothing here keeps it
        /// equal to GroupVideoList.Count.
        /// </summary>
        [DataMember(Name = "total")]
        public int TotalVideos { get; set; }

        [DataMember(Name = "video")]
        public List<GroupVideoItem> GroupVideoList { get; set; }
    }

    [DataContract]
    public class GroupVideoItem
    {
        [DataMember(Name = "id")]
        public string VideoId { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }

        [DataMember(Name = "owner")]
        public GroupOwnerItem Owner { get; set; }

        [DataMember(Name = "thumbnails")]
        public GroupVideoThumbnails Thumbnails { get; set; }

        /// <summary>
        /// Has no DataMember, so the contract serializer skips it, and it stays null until code
        /// assigns it.
        /// </summary>
        public string SelectedThumbnailUrl { get; set; }
    }

    [DataContract]
    public class GroupVideoThumbnails
    {
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> Thumbnail { get; set; }
    }

    [DataContract]
    public class GroupOwnerItem
    {
        [DataMember(Name = "display_name")]
        public string DisplayName { get; set; }

        [DataMember(Name = "realname")]
        public string Realname { get; set; }

        [DataMember(Name = "username")]
        public string Username { get; set; }
    }

    #endregion Group Videos DataContracts
}
