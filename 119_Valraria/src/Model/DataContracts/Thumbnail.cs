/*
 * Data contracts for a thumbnails reply: an envelope with generation time, status, the thumbnail
 * list or error info. Each ThumbnailItem holds a size and an image string, and compares by width
 * so lists of them can be sorted from narrowest to widest.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class Thumbnail
    {
        #region PROPERTIES
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }


        [DataMember(Name = "thumbnails")]
        public ThumbNailsInfo ThumbnailsInfo { get; set; }

        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
        #endregion
    }

    [DataContract]
    public class ThumbNailsInfo
    {
        [DataMember(Name = "thumbnail")]
        public List<ThumbnailItem> Thumbnails { get; set; }
    }

    [DataContract]
    public class ThumbnailItem : System.IComparable
    {
        #region FIELDS
        /// <summary>
        /// Backing fields for Width and Height; a missing member leaves them at 0.
        /// </summary>
        private int width;
        private int height;
        #endregion

        [DataMember(Name = "height")]
        public int Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        [DataMember(Name = "width")]
        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        [DataMember(Name = "_content")]
        public string Content { get; set; }


        #region IComparable Members

        /// <summary>
        /// Orders by width only; height is ignored, so 640x360 and 640x480 compare as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            int retVal;
            // A null argument counts as smaller, so this item sorts after null.
            if (obj == null) { return 1; }
            var h = obj as ThumbnailItem;
            if (h != null)
            {
                try
                {
                    // Example: width 100 against 640 gives a negative value, placing the narrower
                    // item first.
                    retVal = Width.CompareTo(h.Width);
                }
                catch
                {
                    retVal = 1;
                }
            }
            else
            {
                // Mixing other types into a sorted collection of these fails here.
                throw new System.ArgumentException("Object is not a ThumbnailItem");
            }
            return retVal;
        }
        #endregion
    }
}
