/*
 * Groups a publication's identifying fields with its back issues, each a detailed excerpt issue
 * record carrying pricing data.
 */
using System;
using System.Collections.Generic;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
    public class PublicationBackIssues
    {
        public String PublicationType { get; internal set; }
        public String PublicationId { get; internal set; }
        public AtomLink PublicationAtomlink { get; internal set; }
        public String PublicationDisplayName { get; internal set; }
        /// <summary>
        /// No constructor creates this list, so it stays null until assigned.
        /// </summary>
        public List<DetailedExcerptIssueInfo> BackIssues { get; internal set; }
    }
}
