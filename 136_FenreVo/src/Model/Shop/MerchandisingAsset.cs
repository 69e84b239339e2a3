/*
 * Pairs a merchandising id, image link and type with a Publication and a Category; Publication is
 * excluded from serialization, so only the category survives a round trip.
 */
using System;
using System.Runtime.Serialization;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Shop
{
    [DataContract]
    [KnownType(typeof(Category))]
    public class MerchandisingAsset
    {
        [DataMember]
        public string Id { get; internal set; }
        [DataMember]
        public AtomLink ImageAtomLink { get; internal set; }
        [DataMember]
        public string Type { get; internal set; }
        
        [IgnoreDataMember]
        public Publication Publication { get; internal set; }
        [DataMember]
        public Category category { get; internal set; }
    }
}
