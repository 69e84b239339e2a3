/*
 * Base excerpt record shared by listing and featured excerpts. It is a data contract, so its id,
 * display name, lead and publication info are written and read by the data-contract serializer.
 */
using System;
using System.Runtime.Serialization;

namespace FenreVo.Model.Explore
{
    [KnownType(typeof(ExcerptPublicationInfo))]
    [DataContract]
    public class ExcerptBase
    {
        [DataMember]
        public String Id { get; internal set; }

        [DataMember]
        public String DisplayName { get; internal set; }

        [DataMember]
        public String Lead { get; internal set; }

        [DataMember]
        public ExcerptPublicationInfo PublicationInfo { get; internal set; }
                
    }
}
