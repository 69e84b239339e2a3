/*
 * Request body carrying a single etag string, serialized as "etag".
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class ConfirmUploadPartRequest
    {
        [DataMember(Name = "etag")]
        public string Etag { get; set; }
    }
}
