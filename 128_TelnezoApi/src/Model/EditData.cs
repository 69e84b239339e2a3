using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A movie's sources and cut points, from which a remix is made.</summary>
    [DataContract]
    public class EditData
    {
        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; set; }
    }
}
