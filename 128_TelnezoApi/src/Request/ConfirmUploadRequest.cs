using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class ConfirmUploadRequest
    {
        [DataMember(Name = "tags")]
        public IList<string> Tags { get; set; }

        [DataMember(Name = "comment")]
        public string Comments { get; set; }

        [DataMember(Name = "privacy")]
        public int Privacy { get; set; }

        [DataMember(Name = "filterCodes")]
        public IList<string> FilterCodes { get; set; }
    }
}
