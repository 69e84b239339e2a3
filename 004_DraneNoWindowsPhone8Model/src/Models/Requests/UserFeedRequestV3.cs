/*
 * Personalized user feed request, serialized under the XML root UserFeedRequest and paged by index
 * and size, with optional query and continuation tokens.
 */
using DraneNo.WindowsPhone8.Model.REST;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    [XmlRoot("UserFeedRequest")]
    public class UserFeedRequestV3 : PersonalizedRequest
    {
        /// <summary>
        /// First page index is 0 
        /// </summary>
        [Required]
        public int PageIndex { get; set; }

        [Required]
        public int PageSize { get; set; }

        public bool Pregenerated { get; set; }

        public string QueryToken { get; set; }

        /// <summary>
        /// Position to resume feed
        /// </summary>
        [Optional]
        public string ContinuationToken { get; set; }

        /// <summary>
        /// Starts at the first page, index 0, with 100 items per page; Pregenerated starts false
        /// and both tokens start null.
        /// </summary>
        public UserFeedRequestV3() : base()
        {
            PageIndex = 0;
            PageSize = 100;
        }
    }
}
