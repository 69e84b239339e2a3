using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>One source of a movie: where it starts in the movie, how long it runs, and its cell of the video grid.</summary>
    [DataContract]
    public class SourceDatum
    {
        [DataMember(Name = "sourceId")]
        public string SourceID { get; set; }

        [DataMember(Name = "offset")]
        public double Offset { get; set; }

        [DataMember(Name = "duration")]
        public double Duration { get; set; }

        [DataMember(Name = "vidgridPosition")]
        public GridPosition VidgridPosition { get; set; }
    }
}
