/*
 * Wraps a thumbnail URL for data contract serialization, where ThumbnailUrl is the only data
 * member. The constructor writes the backing field directly, so it raises no notification.
 */
using System.Runtime.Serialization;
using Windows.ApplicationModel;
using FenreVo.Common;
using FenreVo.Util;
using System.Windows.Media.Imaging;
using System.Threading;

namespace FenreVo.Model.Shared
{
    [DataContract]
    public class DisplayableThumbnail: BindableBase
    {
        [DataMember]
        public string ThumbnailUrl
        {
            get { return _thumbnailUrl; }
            internal set
            {
                // A null value is ignored, so once a URL is set, this setter cannot clear it.
                if (value != null)
                    this.SetProperty(ref _thumbnailUrl, value);
            }
        }
        
        private WriteableBitmap _img;
        private string _thumbnailUrl;
        private bool _isLoaded;
        AtomLink thumbnailUrl;
        Mutex mutexImage;

        private bool _showProgressRing = true;
        public DisplayableThumbnail(string thumbnailUrl)
        {
            _thumbnailUrl = thumbnailUrl;
        }
    }
}
