/*
 * Personalized request for one app list by id, with optional paging for that list's thanks
 * entries.
 */
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SingleAppListDetailsRequest : PersonalizedRequest
    {
        /// <summary>
        /// The ID of the AppList.
        /// </summary>
        [Required]
        [Newtonsoft.Json.JsonProperty]
        public string AppListId { get; set; }

        /// <summary>
        /// Both thanks paging values are nullable and have no defaults, so they start as null
        /// unless a caller sets them.
        /// </summary>
        [Optional]
        [XmlArray]
        [Newtonsoft.Json.JsonProperty]
        public int? ThanksPageSize { get; set; }

        [Optional]
        [XmlArray]
        [Newtonsoft.Json.JsonProperty]
        public int? ThanksPageIndex { get; set; }
    }
}
