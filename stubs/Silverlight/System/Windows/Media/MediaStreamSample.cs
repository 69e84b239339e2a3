// Stands in for the phone's System.Windows.Media.MediaStreamSample (Silverlight): one sample's bytes and time; a
// sample with no stream marks the end of its stream.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media
{
    public class MediaStreamSample
    {
        public MediaStreamSample(MediaStreamDescription mediaStreamDescription, Stream stream, long offset, long count, long timestamp, IDictionary<MediaSampleAttributeKeys, string> attributes)
            : this(mediaStreamDescription, stream, offset, count, timestamp, 0, attributes) { }

        public MediaStreamSample(MediaStreamDescription mediaStreamDescription, Stream stream, long offset, long count, long timestamp, long duration, IDictionary<MediaSampleAttributeKeys, string> attributes)
        {
            MediaStreamDescription = mediaStreamDescription;
            Stream = stream;
            Offset = offset;
            Count = count;
            Timestamp = timestamp;
            Duration = duration;
            Attributes = attributes ?? new Dictionary<MediaSampleAttributeKeys, string>();
        }

        public MediaStreamDescription MediaStreamDescription { get; private set; }
        public Stream Stream { get; private set; }
        public long Offset { get; private set; }
        public long Count { get; private set; }
        public long Timestamp { get; private set; }
        public long Duration { get; private set; }
        public IDictionary<MediaSampleAttributeKeys, string> Attributes { get; private set; }
    }
}
