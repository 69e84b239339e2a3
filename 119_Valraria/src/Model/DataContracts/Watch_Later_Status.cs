/*
 * Contracts for a watch-later status response: WatchLaterStatus wraps timing, status, error and a
 * LaterVideos page, which holds paging counters and a list of DetailVideo entries. Every
 * DetailVideo field, including the HD, like and watch-later flags, is a plain string, so any
 * interpretation is left to the reader.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    #region Watch Later Video Status

    [DataContract]
    public class WatchLaterStatus
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "videos")]
        public LaterVideos Videos { get; set; }

        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
    }

    [DataContract]
    public class LaterVideos
    {
        [DataMember(Name = "on_this_page")]
        public string OnThisPage { get; set; }

        [DataMember(Name = "page")]
        public string Page { get; set; }

        [DataMember(Name = "perpage")]
        public string PerPage { get; set; }

        /// <summary>
        /// The JSON 'total' key lands in TotalGroups, and like the other paging fields it stays a
        /// string.
        /// </summary>
        [DataMember(Name = "total")]
        public string TotalGroups { get; set; }

        [DataMember(Name = "video")]
        public List<DetailVideo> Video { get; set; }
    }

    [DataContract]
    public class DetailVideo
    {
        [DataMember(Name = "embed_privacy")]
        public string VideoEmbdPrivacy { get; set; }

        [DataMember(Name = "id")]
        public string VideoID { get; set; }

        [DataMember(Name = "is_hd")]
        public string VideoHDQuality { get; set; }

        /// <summary>
        /// Flags are not parsed to bool here, so compare the raw strings.
        /// </summary>
        [DataMember(Name = "is_like")]
        public string VideoIsLike { get; set; }

        [DataMember(Name = "is_watchlater")]
        public string VideoIsWatchLater { get; set; }

        [DataMember(Name = "license")]
        public string License { get; set; }

        [DataMember(Name = "liked_on")]
        public string LikedOn { get; set; }

        [DataMember(Name = "modified_date")]
        public string ModifiedDate { get; set; }

        /// <summary>
        /// Owner is a plain string here, unlike the OwnerItem object used by the other video
        /// contracts.
        /// </summary>
        [DataMember(Name = "owner")]
        public string VideoOwner { get; set; }

        [DataMember(Name = "privacy")]
        public string VideoPrivacy { get; set; }

        [DataMember(Name = "title")]
        public string VideoTitle { get; set; }

        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }
    }

    #endregion Watch Later Video Status
}
