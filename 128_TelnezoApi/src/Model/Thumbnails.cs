using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A movie's thumbnail images.</summary>
    [DataContract]
    public class Thumbnails
    {
        [DataMember(Name = "small")]
        public string Small { get; set; }

        [DataMember(Name = "medium")]
        public string Medium { get; set; }
    }
}
