using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>An entry of the signed-in user's feed.</summary>
    [DataContract]
    public class Feed
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "detail")]
        public FeedDetail Detail { get; set; }
    }
}
