using System;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
    /// <summary>
    /// The issue an excerpt or a publication page shows: its id, link, cover date, title and images.
    /// </summary>
    public class ExcerptIssueInfo
    {
        public String Id { get; internal set; }
        public AtomLink AtomLink { get; internal set; }
        public int CoverDateYear { get; internal set; }
        public int CoverDateMonth { get; internal set; }
        public int CoverDateDay { get; internal set; }
        public String Title { get; internal set; }
        public String DisplayedDate { get; internal set; }
        public String CoverImage { get; internal set; }
        public AtomLink ThumbnailAtomLink { get; internal set; }
        public DisplayableThumbnail Thumbnail { get; internal set; }
    }
}
