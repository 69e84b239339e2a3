using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    /// <summary>
    /// A review of an app on the web, attached to a list item or listed on the app.
    /// </summary>
    [DataContract]
    public class WebReviewV3
    {
        [DataMember, JsonProperty]
        public string Url { get; set; }

        [DataMember, JsonProperty]
        public string Title { get; set; }
    }
}
