/*
 * Data contracts for an album video list response. AlbumVideos maps the top-level generated_in,
 * stat, videos and err members. Videos holds the total count plus the video array, deserialized as
 * AlbumVideoDetails entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Albums
{
    [DataContract]
    public class AlbumVideos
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
        public Videos Videos
        {
            get;
            set;
        }
        [DataMember(Name = "err")]
        public Error AlbumError { get; set; }
    }
    [DataContract]
    public class Videos
    {
        [DataMember(Name = "total")]
        public int Total { get; set; }
        [DataMember(Name = "video")]
        public List<AlbumVideoDetails> VideoList { get; set; }
    }
}
