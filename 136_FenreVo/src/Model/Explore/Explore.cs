/*
 * Holds the data for an explore view: a collection of featured excerpts and a collection of
 * category previews, both serialized as data contracts, with PropertyChanged raised whenever
 * either collection is replaced.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace FenreVo.Model.Explore
{
    /// <summary>
    /// KnownType lets the data-contract serializer handle these element types within the
    /// collections.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FeaturedExcerpt))]
    [KnownType(typeof(ExcerptCategoryPreview))]
    public class Explore : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts non-null, so callers can add items before any assignment.
        /// </summary>
        private ObservableCollection<FeaturedExcerpt> _featuredExcerpts = new ObservableCollection<FeaturedExcerpt>();
        [DataMember]
        public ObservableCollection<FeaturedExcerpt> FeaturedExcerpts 
        {
            get
            {
                return _featuredExcerpts;
            }
            set
            {
                _featuredExcerpts = value;
                // Fires only when the whole collection is assigned; item changes surface through
                // the collection's own CollectionChanged.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("FeaturedExcerpts"));
            }
        }

        private ObservableCollection<ExcerptCategoryPreview> _categories = new ObservableCollection<ExcerptCategoryPreview>();
        [DataMember]
        public ObservableCollection<ExcerptCategoryPreview> Categories 
        {
            get
            {
                return _categories;
            }
            set
            {
                _categories = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Categories"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
