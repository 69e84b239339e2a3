/*
 * Data contracts for a channel's video listing. VideosInfo holds a total and a list of
 * ChannelVideoItem entries, each with thumbnails and owner details mapped from the response's
 * field names. Only members marked DataMember are read from the response. The rest are computed or
 * set on the client.
 */
using System;
using System.Runtime.Serialization;
using Valraria.Resources.Localization;

namespace Valraria.Model.DataContracts.Channel
{
    [DataContract]
    public class ChannelVideoItem
    {
        [DataMember(Name = "id")]
        public string VideoId { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "upload_date")]
        public string UploadDate { get; set; }

        [DataMember(Name = "number_of_plays")]
        public int NumberOfPlays { get; set; }

        /// <summary>
        /// This property is not a data member, so it is never deserialized and is recomputed on
        /// every read. N0 with invariant culture groups thousands with commas and shows no
        /// decimals. For example, 1234567 plays gives "1,234,567" followed by a space and the
        /// localized views text. Any failure yields an empty string.
        /// </summary>
        public string NumberOfPlaysSummary
        {
            get
            {
                string numberOfPlaysSummary;
                try
                {
                    numberOfPlaysSummary = NumberOfPlays.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.VIDEO_VIEWS_STRING;
                }
                catch
                {
                    numberOfPlaysSummary = String.Empty;
                }
                return numberOfPlaysSummary;
            }
        }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "thumbnails")]
        public ChannelVideoThumbNails VideoThumbnails { get; set; }

        /// <summary>
        /// SelectedThUrl and IsOwn have no DataMember attribute, so deserialization leaves them
        /// null and false until the client sets them.
        /// </summary>
        public string SelectedThUrl { get; set; }
        public bool IsOwn { get; set; }
        [DataMember(Name = "owner")]
        public VideoOwner VideoOwner { get; set; }
    }

    [DataContract]
    public class ChannelVideoThumbNails
    {
        [DataMember(Name = "thumbnail")]
        public System.Collections.Generic.List<ThumbnailItem> Thumbnails { get; set; }
    }

    [DataContract]
    public class VideoOwner
    {
        [DataMember(Name = "display_name")]
        public string DisplayName { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "is_plus")]
        public int IsPlus { get; set; }

        [DataMember(Name = "is_pro")]
        public int IsPro { get; set; }

        [DataMember(Name = "is_staff")]
        public int IsStaff { get; set; }

        [DataMember(Name = "profileurl")]
        public string ProfileUrl { get; set; }

        [DataMember(Name = "realname")]
        public string RealName { get; set; }

        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "videosurl")]
        public string VideoUrl { get; set; }
    }

    [DataContract]
    public class VideosInfo
    {
        [DataMember(Name = "total")]
        public int Total { get; set; }
        [DataMember(Name = "video")]
        public System.Collections.Generic.List<ChannelVideoItem> VideoItems { get; set; }
    }
}
