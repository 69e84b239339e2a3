/*
 * Carries the state for a collections list page as a serializable navigation message: the search
 * result being filed, the page's visual state, the selected collections and a newly added
 * collection. CopyTo moves this state onto another message and can fold the added collection into
 * the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nokia.Maps.Services;
using Nokia.Maps.Services.Entities;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.Services.Entities.SocialInput;
using Nokia.Maps.UIComponents.CollectionListControl;

namespace Nokia.Maps.Navigation
{
    [DataContract(Name = "CollectionsListNavigationMessage")]
    public class CollectionsListNavigationMessage : NavigationMessage
    {
        #region cons

        public CollectionsListNavigationMessage(SearchResult result = default(SearchResult))
            : base(NavigationMessageType.CollectionsList)
        {
            Result = result;
        }

        #endregion

        [DataMember(Name = "result")]
        public SearchResult Result { get; set; }

        [DataMember(Name = "visualState")]
        public VisualState VisualState { get; set; }

        [DataMember(Name = "addedCollection")]
        public Collection AddedCollection { get; set; }

        [DataMember(Name = "selectedCollections")]
        public IList<Collection> SelectedCollections { get; set; }

        /// <summary>
        /// This property is marked to be skipped by the data contract serializer, so this flag does
        /// not survive a serialize and restore round trip.
        /// </summary>
        [IgnoreDataMember]
        public bool IsSignInRequired { get; set; }

        [DataMember(Name = "isFailed")]
        public bool IsFailed { get; set; }

        #region Methods
        /// <summary>
        /// Copy the affacted properties to the target object
        /// </summary>
        /// <param name="target">The target object that receives the copy</param>
        public void CopyTo(CollectionsListNavigationMessage target, bool merge = true)
        {
            if (target == default(CollectionsListNavigationMessage))
            {
                return;
            }

            target.IsSignInRequired = this.IsSignInRequired;
            target.Result = this.Result;
            // ToList gives the target its own list, so later adds on the target never touch this
            // message's list. A null list stays null. IsFailed is not copied and keeps whatever
            // value the target already had.
            target.SelectedCollections = this.SelectedCollections == null ? null : this.SelectedCollections.ToList();
            target.VisualState = this.VisualState;

            // An added collection already on the target wins over this one. Example: the target
            // has no added collection, this message has A and selects [B]. With merge on, the
            // target ends with [B, A] and a null AddedCollection. With merge off, or when A is
            // already in the selection, target.AddedCollection is set to A.
            Collection added = target.AddedCollection ?? this.AddedCollection;
            IList<Collection> selected = target.SelectedCollections;
            if (merge && added != default(Collection) && selected != default(IList<Collection>) &&
                !selected.Contains(added))
            {
                target.AddedCollection = default(Collection);
                target.SelectedCollections.Add(added);
            }
            else
            {
                target.AddedCollection = this.AddedCollection;
            }
        }
        #endregion
    }
}
