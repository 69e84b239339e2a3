// Part of the stand-in for the phone's media pipeline: what a MediaStreamSource reports to.
using System.Collections.Generic;

namespace System.Windows.Media
{
    /// <summary>What a MediaStreamSource reports to (the MediaElement playing it).</summary>
    internal interface IMediaStreamSink
    {
        void OnOpened(IDictionary<MediaSourceAttributesKeys, string> attributes, List<MediaStreamDescription> streams);
        void OnSeekCompleted(long time);
        void OnSample(MediaStreamSample sample);
        void OnBuffering(double progress);
        void OnError(string description);
    }
}
