using System.Collections.Generic;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
    /// <summary>
    /// A category that a publication belongs to, such as Celeb, Tabloid, Men, Beauty, Fashion, etc.
    /// </summary>
    public class ExcerptCategory
    {
        /// <summary>
        /// Talnono UID of the category
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// Display name
        /// </summary>
        public string DisplayName { get; internal set; }

        /// <summary>
        /// The link object of the thumbnail
        /// </summary>
        public AtomLink ThumbnailLink { get; internal set; }

        /// <summary>
        /// Excerpts listed under this category; null until something assigns it.
        /// </summary>
        public List<Excerpt> Excerpts { get; internal set; }
    }
}
