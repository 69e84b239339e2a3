/*
 * Maps a popular-videos response. PopularVideos is the envelope with the generation time, stat,
 * payload and err block, and VideoInfo holds the paging figures and the video list.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class PopularVideos
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime
        {
            get;
            set;
        }

        [DataMember(Name = "stat")]
        public string Status
        {
            get;
            set;
        }

        [DataMember(Name = "videos")]
        public VideoInfo VideoInfo
        {
            get;
            set;
        }

        [DataMember(Name="err")]
        public Error ErrorInfo
        {
            get;
            set;
        }
    }

    /// <summary>
    /// All paging figures arrive as strings. For example, total "120" with perpage "20" means six
    /// pages only after both are parsed.
    /// </summary>
    [DataContract]
    public class VideoInfo
    {
        [DataMember(Name = "on_this_page")]
        public string OnThisPage
        {
            get;
            set;
        }

        [DataMember(Name = "page")]
        public string Page
        {
            get;
            set;
        }

        [DataMember(Name = "perpage")]
        public string PerPage
        {
            get;
            set;
        }

        [DataMember(Name = "total")]
        public string Total
        {
            get;
            set;
        }

        /// <summary>
        /// This list has no converter, so unlike the converter-backed lists it is bound by default
        /// list handling.
        /// </summary>
        [DataMember(Name = "video")]
        public List<PopularVideoDetails> Video
        {
            get;
            set;
        }
    }
}
