/*
 * Carries one part of a multipart upload as a data contract: its byte offset and length, its part
 * number and the id of the upload it belongs to.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Telnezo.Api.Model
{
    [DataContract]
    public class UploadPart
    {
        [DataMember(Name = "contentLength")]
        public ulong ContentLength { get; set; }

        [DataMember(Name = "offset")]
        public ulong Offset { get; set; }

        /// <summary>
        /// The setter is private, so callers can't assign this; it stays null unless a serializer
        /// fills it.
        /// </summary>
        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; private set; }

        [DataMember(Name = "partNumber")]
        public int PartNumber { get; set; }

        [DataMember(Name = "uploadId")]
        public string UploadId { get; set; }
    }
}
