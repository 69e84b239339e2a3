using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>An entry of the signed-in user's feed.</summary>
    [DataContract]
    public class Feed
    {
        [DataMember(Name = "cut")]
        public Cut Cut { get; set; }
    }
}
