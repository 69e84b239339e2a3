/*
 * Models one node of the shop category tree. A node has a type, a link, a parent, child
 * categories, publication lists and merchandising assets. The data contract uses IsReference, so
 * shared instances and the parent/child cycle serialize as references rather than repeating
 * without end. AllPubs and Top4Pubs are computed on each get from PublicationLists, and
 * HasChildCategories depends only on Type.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenreVo.Common;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Shop
{
    [DataContract(IsReference =true)]
    [KnownType(typeof(PublicationList))]
    [KnownType(typeof(AtomLink))]
    [KnownType(typeof(Category))]
    public class Category:BindableBase
    {
        public Category()
        {
        }
        /// <summary>
        /// Index and Id carry no DataMember, so data contract serialization drops them.
        /// </summary>
        public int Index { get; internal set; }
        
        public string Id { get; internal set; }
        [DataMember]
        public CategoryType Type { get; set; }
        [DataMember]
        public AtomLink AtomLink 
        {
            get { return _atomLink; }
            internal set { this.SetProperty(ref _atomLink, value); }
        }
        [DataMember]
        public string DisplayName { get; set; }
        /// <summary>
        /// A parent refers back to its children through ChildCategories, which is the cycle that
        /// IsReference handles.
        /// </summary>
        [DataMember]
        public Category ParentCategory { get; set; }

        [DataMember]
        public ObservableCollection<PublicationList> PublicationLists
        {
            get { return _publicationLists; }
            set { this.SetProperty(ref _publicationLists, value); }
        }
        [DataMember]
        public ObservableCollection<CategoryPublicationInfo> AllPubs 
        {
            get
            {
                ObservableCollection<CategoryPublicationInfo> allPubs = new ObservableCollection<CategoryPublicationInfo>();
                // Flattens the lists in order: lists of 3 and 2 entries give 5, the first 3 coming
                // from the first list. Every list's PublicationInfos must be non-null, and the
                // result is a fresh collection, so changes to it do not reach the category.
                foreach (PublicationList l in PublicationLists)
                {
                    foreach (CategoryPublicationInfo pubInfo in l.PublicationInfos)
                    {
                        allPubs.Add(pubInfo);
                    }
                }
                return allPubs;
            }
        }

        [DataMember]
        public ObservableCollection<CategoryPublicationInfo> Top4Pubs
        {
            get
            {
                ObservableCollection<CategoryPublicationInfo> allPubs = new ObservableCollection<CategoryPublicationInfo>();
                // Takes at most four items and only from the first list. A list of 2 gives 2
                // items. An empty PublicationLists gives no items.
                for (int i = 0; i < 4 && PublicationLists.Count > 0 && i < PublicationLists[0].PublicationInfos.Count; i++ )
                {
                    allPubs.Add(PublicationLists[0].PublicationInfos[i]);
                }
                return allPubs;
            }
        }

        /// <summary>
        /// True only for INTERMEDIATE, whatever ChildCategories holds; HasNoChildCategories is
        /// always its negation.
        /// </summary>
        public Boolean HasChildCategories
        {
            get
            {
                return Type == CategoryType.INTERMEDIATE;
            }
        }

        public Boolean HasNoChildCategories
        {
            get
            {
                return Type != CategoryType.INTERMEDIATE;
            }
        }
        
        [DataMember]
        public ObservableCollection<Category> ChildCategories
        {
            get { return _childCategories; }
            set { this.SetProperty(ref _childCategories, value); }
        }
        [DataMember]
        public String Thumbnail
        {
            get { return _thumbnail; }
            set { this.SetProperty(ref _thumbnail, value); }
        }
        [DataMember]
        public String HeaderImage
        {
            get { return _headerImage; }
            set { this.SetProperty(ref _headerImage, value); }
        }

        [DataMember]
        public ObservableCollection<MerchandisingAsset> MerchandisingAssets
        {
            get { return _merchandisingAssets; }
            set { this.SetProperty(ref _merchandisingAssets, value); }
        }
        
        
        /// <summary>
        /// These collections start out empty, so the getters return an empty collection rather than
        /// null unless null is assigned.
        /// </summary>
        private ObservableCollection<PublicationList> _publicationLists = new ObservableCollection<PublicationList>();
        private AtomLink _atomLink;
        private ObservableCollection<Category> _childCategories = new ObservableCollection<Category>();
        private string _thumbnail;
        private string _headerImage;
        private ObservableCollection<MerchandisingAsset> _merchandisingAssets = new ObservableCollection<MerchandisingAsset>();
    }
}
