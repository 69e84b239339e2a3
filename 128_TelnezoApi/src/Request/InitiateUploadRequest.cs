/*
 * Request body giving a file size as an unsigned 64-bit count, serialized as "fileSize".
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class InitiateUploadRequest
    {
        [DataMember(Name = "fileSize")]
        public ulong FileSize { get; set; }
    }
}
