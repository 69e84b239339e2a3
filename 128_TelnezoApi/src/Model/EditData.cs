using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A movie's sources and cut points, from which a remix is made.</summary>
    [DataContract]
    public class EditData
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "duration")]
        public double Duration { get; set; }

        [DataMember(Name = "vidgridSize")]
        public GridSize VidgridSize { get; set; }

        [DataMember(Name = "vidgridMedia")]
        public CutMedia VidgridMedia { get; set; }

        [DataMember(Name = "datum")]
        public List<SourceDatum> Datum { get; set; }

        [DataMember(Name = "cutPoints")]
        public List<EditCutPoint> CutPoints { get; set; }

        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; set; }
    }
}
