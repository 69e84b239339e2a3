/*
 * Models a paged video listing: the response's "videos" object carries paging numbers and the
 * array of videos on the current page.
 */
using Newtonsoft.Json;

namespace Valraria.Entities
{
    public class VideoWrapper
    {
        /// <summary>
        /// Count of videos returned on this page, alongside the page number, page size and overall
        /// total.
        /// </summary>
        [JsonProperty( PropertyName = "on_this_page" )]
        public int OnThisPage { get; set; }

        [JsonProperty( PropertyName = "page" )]
        public int Page { get; set; }

        [JsonProperty( PropertyName = "perpage" )]
        public int PerPage { get; set; }

        [JsonProperty( PropertyName = "total" )]
        public int Total { get; set; }

        [JsonProperty( PropertyName = "video" )]
        public Video[] Videos { get; set; }
    }

    public class VideoResponse : BaseResponse
    {
        [JsonProperty( PropertyName = "videos" )]
        public VideoWrapper Video { get; set; }
    }
}
