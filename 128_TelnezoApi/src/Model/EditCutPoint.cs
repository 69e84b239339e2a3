using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A point of a remix where it turns to another source.</summary>
    [DataContract]
    public class EditCutPoint
    {
        [DataMember(Name = "sourceId")]
        public string SourceId { get; set; }

        [DataMember(Name = "timeOffset")]
        public double TimeOffset { get; set; }

        [DataMember(Name = "vidgridPosition")]
        public GridPosition VidgridPosition { get; set; }
    }
}
