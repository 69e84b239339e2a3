/*
 * Describes a purchase offer: a store product identifier, flags for auto-renew, bundle, free and
 * sale, an issue count, and a numeric price with a separate formatted price and currency code. All
 * setters are internal, and nothing here keeps Price and FormattedPrice in step.
 */
using System;
using FenreVo.Model.Explore;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Shop
{
    public class Offer
    {
        public string Id { get; internal set; }
        public string AppStoreProductIdentifier { get; internal set; }
        public bool AllowsAutoRenew { get; internal set; }
        public int NumberOfIssues { get; internal set; }
        public Boolean IsBundle { get; internal set; }
        public Boolean IsFree { get; internal set; }
        public double Price { get; internal set; }
        public string FormattedPrice { get; internal set; }
        public bool IsOnSale { get; internal set; }
        public string ValueProposition { get; internal set; }
        public string CurrencyCode { get; internal set; }
    }
}
