/*
 * Describes a source by an identifier and string-keyed Operation entries, for DataContract
 * serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    [DataContract]
    public class Source
    {
        /// <summary>
        /// Serialized name is localId, not SourceId.
        /// </summary>
        [DataMember(Name = "localId")]
        public string SourceId { get; set; }

        [DataMember(Name = "operations")]
        public Dictionary<string, Operation> Operations { get; set; }
    }
}
