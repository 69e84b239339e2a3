using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>An upload begun for a file: the link of each part, in order.</summary>
    [DataContract]
    public class InitiateUpload
    {
        [DataMember(Name = "uploadId")]
        public string UploadId { get; set; }

        [DataMember(Name = "parts")]
        public List<Operation> Parts { get; set; }
    }
}
