// Stands in for the phone's System.Windows.Media.MediaStreamSource (Silverlight): the source a MediaElement pulls
// samples from. The element asks (OpenMediaAsync, SeekAsync, GetSampleAsync...) and the source answers through the
// Report... methods, which hand the answer to the element on the host loop; nothing is decoded or played out.
using System;
using System.Collections.Generic;

namespace System.Windows.Media
{
    public abstract class MediaStreamSource
    {
        protected MediaStreamSource() { AudioBufferLength = 1000; }

        protected int AudioBufferLength { get; set; }

        internal IMediaStreamSink Sink { get; set; }

        protected abstract void OpenMediaAsync();
        protected abstract void SeekAsync(long seekToTime);
        protected abstract void GetSampleAsync(MediaStreamType mediaStreamType);
        protected abstract void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription);
        protected abstract void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind);
        protected abstract void CloseMedia();

        internal void Open() { OpenMediaAsync(); }
        internal void Seek(long time) { SeekAsync(time); }
        internal void RequestSample(MediaStreamType type) { GetSampleAsync(type); }
        internal void Close() { CloseMedia(); }

        protected void ReportOpenMediaCompleted(IDictionary<MediaSourceAttributesKeys, string> mediaStreamAttributes, IEnumerable<MediaStreamDescription> availableMediaStreams)
        {
            List<MediaStreamDescription> streams = new List<MediaStreamDescription>(availableMediaStreams ?? new MediaStreamDescription[0]);
            for (int i = 0; i < streams.Count; i++) streams[i].StreamId = i;
            Post(sink => sink.OnOpened(mediaStreamAttributes ?? new Dictionary<MediaSourceAttributesKeys, string>(), streams));
        }

        protected void ReportSeekCompleted(long timeSeekedTo) { Post(sink => sink.OnSeekCompleted(timeSeekedTo)); }
        protected void ReportGetSampleCompleted(MediaStreamSample mediaStreamSample) { Post(sink => sink.OnSample(mediaStreamSample)); }
        protected void ReportGetSampleProgress(double bufferingProgress) { Post(sink => sink.OnBuffering(bufferingProgress)); }
        protected void ReportSwitchMediaStreamCompleted(MediaStreamDescription mediaStreamDescription) { }
        protected void ReportGetDiagnosticCompleted(MediaStreamSourceDiagnosticKind diagnosticKind, long diagnosticValue) { }
        protected void ErrorOccurred(string errorDescription) { Post(sink => sink.OnError(errorDescription)); }

        private void Post(Action<IMediaStreamSink> action)
        {
            IMediaStreamSink sink = Sink;
            if (sink == null) return;
            System.Windows.Threading.Dispatcher.Main.BeginInvoke(new Action(() => action(sink)));
        }
    }
}
