/*
 * Request body for a cut edit: a list of cut points, an optional comment and a visibility level.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Telnezo.Api.Model;
using System.Collections.ObjectModel;

namespace Telnezo.Api.Request
{
    [DataContract]
    public class CreateCutEditRequest
    {
        /// <summary>
        /// The public setter trips the CA2227 read-only-collection warning, which the attribute
        /// suppresses.
        /// </summary>
        [DataMember(Name = "cutPoints")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public Collection<EditCutPoint> EditCutPoints { get; set; }

        /// <summary>
        /// EmitDefaultValue = false leaves the comment out of the output when it is null.
        /// </summary>
        [DataMember(Name = "comment", IsRequired = false, EmitDefaultValue = false)]
        public string Comment { get; set; }
        
        [DataMember(Name = "visibility")]
        public VisibilityLevel Visibility { get; set; }
    }
}
