/*
 * Extends the excerpt issue record with store purchase details. All setters are internal, so only
 * code in this assembly fills them.
 */
using System;

namespace FenreVo.Model.Explore
{
    public class DetailedExcerptIssueInfo : ExcerptIssueInfo
    {
        public string AppStoreProductIdentifier { get; internal set; }

        public string IssueDate { get; internal set; }

        /// <summary>
        /// Price holds the raw amount. FormattedPrice and CurrencyCode are separate strings, and
        /// nothing here derives one from another.
        /// </summary>
        public double Price { get; internal set; }

        public string FormattedPrice { get; internal set; }

        public string CurrencyCode { get; internal set; }

        public String PrviewExcerptId { get; internal set; }
    }
}
