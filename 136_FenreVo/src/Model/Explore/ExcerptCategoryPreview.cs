using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
    /// <summary>
    /// A category that a publication belongs to, such as Celeb, Tabloid, Men, Beauty, Fashion, etc.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AtomLink))]
    [KnownType(typeof(FeaturedExcerpt))]
    public class ExcerptCategoryPreview
    {
        /// <summary>
        /// Display order
        /// </summary>
        [DataMember]
        public int Index { get; internal set; }

        /// <summary>
        /// Talnono UID of the category
        /// </summary>
        [DataMember]
        public string Id { get; internal set; }

        /// <summary>
        /// Has information about Href and offline Href
        /// for the category
        /// </summary>
        [DataMember]
        public AtomLink AtomLink { get; internal set; }

        /// <summary>
        /// Display name
        /// </summary>
        [DataMember]
        public string DisplayName { get; internal set; }

        /// <summary>
        /// Thumbnail of the category
        /// </summary>
        [DataMember]
        public string Thumbnail { get; internal set; }

        /// <summary>
        /// The featured publications belonging to this category
        /// </summary>
        [DataMember]
        public ObservableCollection<FeaturedExcerpt> Excerpts { get; internal set; }
    }
}
