/*
 * Holds a typed, named list of CategoryPublicationInfo entries with a total and an index;
 * replacing PublicationInfos raises a change notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenreVo.Common;

namespace FenreVo.Model.Shop
{
    [DataContract]
    public class PublicationList : BindableBase
    {
        [DataMember]
        public string Type { get; internal set; }
        [DataMember]
        public int Total { get; internal set; }
        [DataMember]
        public int Index { get; internal set; }
        [DataMember]
        public string DisplayName { get; internal set; }
        [DataMember]
        public ObservableCollection<CategoryPublicationInfo> PublicationInfos 
        {
            get { return _publicationInfos; }
            set { this.SetProperty(ref _publicationInfos, value); }
        }
        /// <summary>
        /// No initializer, so PublicationInfos stays null until it is assigned, and
        /// Category.AllPubs and Top4Pubs read it without a null check.
        /// </summary>
        private ObservableCollection<CategoryPublicationInfo> _publicationInfos;
        
    }
}
