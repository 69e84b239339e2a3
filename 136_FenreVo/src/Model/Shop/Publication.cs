/*
 * Holds the shop's detailed view of a publication: identity, text, language and country, payment
 * types, offer, and the featured issue plus other issues with their link. The thumbnail and the
 * cover each have both an AtomLink and a DisplayableThumbnail, and nothing here ties each pair
 * together. It has no change notification and no data contract attributes.
 */
using System;
using System.Collections.Generic;
using FenreVo.Model.Explore;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Shop
{
    public class Publication
    {
        public string Type { get; internal set; }
        public string Id { get; internal set; }
        public AtomLink AtomLink { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Tagline { get; internal set; }
        public string Description { get; internal set; }
        public Language Language { get; internal set; }
        public Country Country { get; internal set; }
        public AtomLink ThumbnailAtomLink { get; internal set; }
        public DisplayableThumbnail Thumbnail { get; internal set; }
        public AtomLink CoverImageAtomLink { get; internal set; }
        public DisplayableThumbnail CoverImage { get; internal set; }
        public List<PaymentType> PaymentTypes { get; internal set; }
        public Offer Offer { get; internal set; }
        public DetailedExcerptIssueInfo DetailedExcerptIssueInfo { get; internal set; }
        public AtomLink OtherIssuesAtomLink { get; internal set; }
        public List<DetailedExcerptIssueInfo> OtherIssueInfos { get; internal set; }

    }
}
