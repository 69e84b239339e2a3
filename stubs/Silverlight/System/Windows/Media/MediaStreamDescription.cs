// Stands in for the phone's System.Windows.Media.MediaStreamDescription (Silverlight).
using System.Collections.Generic;

namespace System.Windows.Media
{
    public class MediaStreamDescription
    {
        public MediaStreamDescription(MediaStreamType type, IDictionary<MediaStreamAttributeKeys, string> mediaStreamAttributes)
        {
            Type = type;
            MediaAttributes = mediaStreamAttributes ?? new Dictionary<MediaStreamAttributeKeys, string>();
        }

        public MediaStreamType Type { get; private set; }
        public IDictionary<MediaStreamAttributeKeys, string> MediaAttributes { get; private set; }
        public int StreamId { get; internal set; }
    }
}
