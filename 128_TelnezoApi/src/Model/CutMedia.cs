using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A movie's video file and its thumbnails.</summary>
    [DataContract]
    public class CutMedia
    {
        [DataMember(Name = "mp4")]
        public string Mp4 { get; set; }

        [DataMember(Name = "thumbnails")]
        public Thumbnails Thumbnails { get; set; }
    }
}
