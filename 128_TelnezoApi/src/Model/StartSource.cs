using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A video registered with the service before its file is uploaded.</summary>
    [DataContract]
    public class StartSource
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; set; }

        [DataMember(Name = "uploadParameter")]
        public UploadParameter UploadParameter { get; set; }
    }

    [DataContract]
    public class UploadParameter
    {
        [DataMember(Name = "confirmUpload")]
        public Operation ConfirmUpload { get; set; }
    }
}
