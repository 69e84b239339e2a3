/*
 * An excerpt promoted within a category preview, with a display order, an upsell link and images.
 * Each image appears twice, once as an AtomLink and once as a plain string, and nothing in this
 * class keeps the two consistent.
 */
using System;
using System.Runtime.Serialization;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
    [KnownType(typeof(ExcerptBase))]
    [KnownType(typeof(AtomLink))]

    [DataContract]
    public class FeaturedExcerpt : ExcerptBase
    {
        [DataMember]
        public int Index { get; internal set; }

        [DataMember]
        public String UpsellURL { get; internal set; }

        [DataMember]
        public AtomLink LandscapeWallpaperURL { get; internal set; }

        [DataMember]
        public AtomLink ThumbnailURL { get; internal set; }

        [DataMember]
        public AtomLink SpreadPageImageURL { get; internal set; }

        [DataMember]
        public String LandscapeWallpaper { get; internal set; }

        [DataMember]
        public String Thumbnail { get; internal set; }

        [DataMember]
        public String SpreadPageImage { get; internal set; }

        /// <summary>
        /// IsDownloaded is the only property with a public setter, so code outside this assembly
        /// may change it, unlike the rest.
        /// </summary>
        [DataMember]
        public bool IsDownloaded { get; set; }

       
    }
}
