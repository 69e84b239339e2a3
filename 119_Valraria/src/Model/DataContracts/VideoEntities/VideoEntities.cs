/*
 * Data contracts for video list responses. ValrariaResponseBase maps the generated_in, err and
 * stat fields shared by responses. VideoList adds the videos block, and VideoCollection carries
 * its paging fields and video array.
 */
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.VideoEntities
{
    [DataContract]
    public class ValrariaResponseBase : IValrariaResponseBase
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "err")]
        public Error ChunksError { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }
    }

    [DataContract]
    public class VideoList : ValrariaResponseBase
    {
        [DataMember(Name = "videos")]
        public VideoCollection VideoCollection { get; set; }
    }

    [DataContract]
    public class VideoCollection
    {
        /// <summary>
        /// Paging values are mapped as strings, so callers must parse them before any arithmetic.
        /// </summary>
        [DataMember(Name = "on_this_page")]
        public string OnThisPage { get; set; }

        [DataMember(Name = "page")]
        public string Page { get; set; }

        [DataMember(Name = "perpage")]
        public string PerPage { get; set; }

        [DataMember(Name = "total")]
        public string Total { get; set; }

        [DataMember(Name = "video")]
        public Videos[] Videos { get; set; }
    }
}
