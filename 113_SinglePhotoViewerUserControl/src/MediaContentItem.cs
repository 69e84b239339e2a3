/*
 * Holds one media entry for the viewer component as a URI string and a raw buffer. Both are set
 * once by the constructor and exposed read-only, and the extension is worked out from the URI on
 * each read.
 */
using SinglePhotoViewerComp;
using System.IO;
using Windows.Storage.Streams;

namespace SinglePhotoViewerUserControl
{
    // 2.0.14.0 Update H <SegregateNonRenderingLogicFromMediaPerception> BEGIN
    public class MediaContentItem : SinglePhotoViewerComp.MediaContentItem
    {
        string mUri;
        IBuffer mBuffer;

        public MediaContentItem(string uriString, IBuffer buffer)
        {
            mUri = uriString;
            mBuffer = buffer;
        }
        public string Uri
        {
            get
            {
                return mUri;
            }
        }

        public string Extension
        {
            get
            {
                // Includes the leading dot, e.g. "photo.jpg" gives ".jpg"; a URI with no extension
                // gives an empty string.
                return Path.GetExtension(mUri);
            }
        }

        public IBuffer Buffer
        {
            get
            {
                return mBuffer;
            }
        }
    }
    // 2.0.14.0 Update H <SegregateNonRenderingLogicFromMediaPerception> END
}
