using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>What a feed entry is about.</summary>
    [DataContract]
    public class FeedDetail
    {
        [DataMember(Name = "cut")]
        public Cut FeedCut { get; set; }
    }
}
