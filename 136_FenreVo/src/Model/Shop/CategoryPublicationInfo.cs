/*
 * Describes one publication entry inside a category's publication list for data contract
 * serialization. Its scalar fields have internal setters and raise no notifications. The two
 * AtomLink properties have public setters that notify through SetProperty. Thumbnail holds a
 * DisplayableThumbnail, and nothing here keeps it in step with ThumbnailAtomLink.
 */
using System;
using System.Runtime.Serialization;
using FenreVo.Common;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Shop
{
    [DataContract]
    [KnownType(typeof(AtomLink))]
    [KnownType(typeof(DisplayableThumbnail))]
    public class CategoryPublicationInfo: BindableBase
    {
        [DataMember]
        public int Index { get; internal set; }
        [DataMember]
        public string Id { get; internal set; }
        [DataMember]
        public string DisplayName { get; internal set; }
        [DataMember]
        public string Lead { get; internal set; }
        [DataMember]
        public string PublicationId { get; internal set; }
        [DataMember]
        public string PublicationDate { get; internal set; }
        [DataMember]
        public string PublicationType { get; internal set; }
        [DataMember]
        public AtomLink AtomLink 
        {
            get { return _atomLink; }
            set { this.SetProperty(ref _atomLink, value); }
        }
        
        [DataMember]
        public AtomLink ThumbnailAtomLink
        {
            get { return _thumbnailAtomLink; }
            set { this.SetProperty(ref _thumbnailAtomLink, value); }
        }

        [DataMember]
        public DisplayableThumbnail Thumbnail { get; internal set; }
        private AtomLink _thumbnailAtomLink;
        private AtomLink _atomLink;
    }
}
