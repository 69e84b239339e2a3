/*
 * Describes the publication an excerpt comes from: its id, link, display name, rating, description
 * and a nested issue record. Every property is a data member, so the nested AtomLink and
 * ExcerptIssueInfo travel with it through the data-contract serializer.
 */
using System;
using System.Runtime.Serialization;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
   [KnownType(typeof(ExcerptIssueInfo))]
   [KnownType(typeof(AtomLink))]
    [DataContract]
    public class ExcerptPublicationInfo
    {
        [DataMember]
        public String Id { get; internal set; }

        [DataMember]
        public AtomLink AtomLink { get; internal set; }

        [DataMember]
        public String DisplayName { get; internal set; }

        /// <summary>
        /// Stored as a whole number, and no range is enforced here.
        /// </summary>
        [DataMember]
        public int Rating { get; internal set; }

        [DataMember]
        public ExcerptIssueInfo IssueInfo { get; internal set; }

        [DataMember]
        public String Description { get; internal set; }
    }
}
