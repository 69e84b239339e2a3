/*
 * Holds title-search results as a list of SearchPublicationList groups. Each group has a type, a
 * total, an index and a plain List of SearchPublicationInfo entries, and each entry carries a
 * display name, an id and two AtomLinks. Only replacing the whole PublicationLists collection
 * raises PropertyChanged; adding to or removing from the existing collection is announced by the
 * ObservableCollection itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenreVo.Model.Library;

namespace FenreVo.Model.Search
{
    public class PubTitleSearchResult : INotifyPropertyChanged
    {
        public ObservableCollection<SearchPublicationList> PublicationLists
        {
            get { return _publicationLists; }
            set
            {
                _publicationLists = value;
                // With no subscribers the event is null, so the check avoids a
                // NullReferenceException.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PublicationLists"));
            }
        }

        /// <summary>
        /// The field is public, so assigning it directly skips the notification; it starts as an
        /// empty collection rather than null.
        /// </summary>
        public ObservableCollection<SearchPublicationList> _publicationLists = new ObservableCollection<SearchPublicationList>();
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

    public class SearchPublicationInfo
    {
        public int Index { get; internal set; }
        public string DisplayName { get; internal set; }
        public string PublicationId { get; internal set; }
        public FenreVo.Model.Shared.AtomLink ThumbnailAtomLink { get; internal set; }
        public FenreVo.Model.Shared.AtomLink AtomLink { get; internal set; }   
    }

    public class SearchPublicationList
    {
        public string Type { get; internal set; }
        public int Total { get; internal set; }
        public int Index { get; internal set; }
        /// <summary>
        /// This is a List, so later additions to it raise no change events.
        /// </summary>
        public List<SearchPublicationInfo> PublicationInfos { get; internal set; }
    }
}
