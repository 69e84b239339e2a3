using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A movie (cut) of one or more users' videos.</summary>
    [DataContract]
    public class Cut
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "location")]
        public object Location { get; set; }

        [DataMember(Name = "relatedCuts")]
        public Operation RelatedCuts { get; set; }

        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; set; }
    }
}
