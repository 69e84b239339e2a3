/*
 * Request body with two optional lists of identifiers: Facebook ids and contact emails.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class PartitionFriendsRequest
    {
        /// <summary>
        /// EmitDefaultValue = false drops either list when it is null, so a request can send just
        /// one.
        /// </summary>
        [DataMember(Name = "facebookIds", EmitDefaultValue = false)]
        public IList<string> FacebookIds { get; set; }
        
        [DataMember(Name = "contactEmails", EmitDefaultValue = false)]
        public IList<string> ContactEmails { get; set; }
    }
}
