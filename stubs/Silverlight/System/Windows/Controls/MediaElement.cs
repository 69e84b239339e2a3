// Stands in for the phone's System.Windows.Controls.MediaElement (Silverlight): plays nothing out, but keeps the
// player's states. A MediaStreamSource is really pulled: opened, then on Play asked for samples of each stream until
// a stream's end sample, then MediaEnded. A URI source opens at once with an unknown duration. An element taken out
// of the visual tree closes its source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows.Controls
{
    public sealed class MediaElement : FrameworkElement, IMediaStreamSink
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MediaElement), new PropertyMetadata(null, OnSourcePropertyChanged));
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(MediaElement), new PropertyMetadata(0.5));
        public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register("IsMuted", typeof(bool), typeof(MediaElement), new PropertyMetadata(false));
        public static readonly DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(MediaElement), new PropertyMetadata(true));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(MediaElement), new PropertyMetadata(Stretch.Uniform));

        private MediaElementState state = MediaElementState.Closed;
        private MediaStreamSource streamSource;
        private List<MediaStreamDescription> streams = new List<MediaStreamDescription>();
        private readonly HashSet<int> endedStreams = new HashSet<int>();
        private TimeSpan position;
        private bool seekForPlay;

        public MediaElement() { NaturalDuration = Duration.Automatic; Unloaded += (sender, e) => CloseCurrent(); }

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public double Volume { get { return (double)GetValue(VolumeProperty); } set { SetValue(VolumeProperty, value); } }
        public bool IsMuted { get { return (bool)GetValue(IsMutedProperty); } set { SetValue(IsMutedProperty, value); } }
        public bool AutoPlay { get { return (bool)GetValue(AutoPlayProperty); } set { SetValue(AutoPlayProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }

        public MediaElementState CurrentState { get { return state; } }
        public Duration NaturalDuration { get; private set; }
        public bool CanSeek { get; private set; }
        public bool CanPause { get { return state != MediaElementState.Closed; } }
        public double BufferingProgress { get; private set; }
        public int NaturalVideoWidth { get; private set; }

        /// <summary>Nothing is rendered here, so no frames are rendered or dropped.</summary>
        public double RenderedFramesPerSecond { get { return 0.0; } }
        public double DroppedFramesPerSecond { get { return 0.0; } }
        public int NaturalVideoHeight { get; private set; }

        public TimeSpan Position
        {
            get { return position; }
            set
            {
                position = value;
                if (streamSource != null && CanSeek) streamSource.Seek(value.Ticks);
            }
        }

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler BufferingProgressChanged;

        public void SetSource(MediaStreamSource mediaStreamSource)
        {
            CloseCurrent();
            streamSource = mediaStreamSource;
            streamSource.Sink = this;
            SetState(MediaElementState.Opening);
            streamSource.Open();
        }

        public void SetSource(Stream stream)
        {
            CloseCurrent();
            SetState(MediaElementState.Opening);
            Dispatcher.Main.BeginInvoke(new Action(OpenedWithoutSource));
        }

        public void Play()
        {
            if (state == MediaElementState.Closed || state == MediaElementState.Opening) return;
            SetState(MediaElementState.Playing);
            if (streamSource != null)
            {
                seekForPlay = true;
                streamSource.Seek(position.Ticks);
            }
        }

        public void Pause()
        {
            if (state == MediaElementState.Playing || state == MediaElementState.Buffering) SetState(MediaElementState.Paused);
        }

        public void Stop()
        {
            if (state == MediaElementState.Closed || state == MediaElementState.Opening) return;
            position = TimeSpan.Zero;
            SetState(MediaElementState.Stopped);
        }

        private void CloseCurrent()
        {
            if (streamSource != null)
            {
                streamSource.Sink = null;
                streamSource.Close();
                streamSource = null;
            }
            streams = new List<MediaStreamDescription>();
            endedStreams.Clear();
            position = TimeSpan.Zero;
            NaturalDuration = Duration.Automatic;
            SetState(MediaElementState.Closed);
        }

        private void OpenedWithoutSource()
        {
            SetState(MediaElementState.Stopped);
            RoutedEventHandler opened = MediaOpened;
            if (opened != null) opened(this, new RoutedEventArgs { OriginalSource = this });
            if (AutoPlay) Play();
        }

        private void SetState(MediaElementState value)
        {
            if (state == value) return;
            state = value;
            // As on the phone, the change is announced afterwards: a handler reads the state the element has then.
            Dispatcher.Main.BeginInvoke(new Action(() =>
            {
                RoutedEventHandler handler = CurrentStateChanged;
                if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
            }));
        }

        void IMediaStreamSink.OnOpened(IDictionary<MediaSourceAttributesKeys, string> attributes, List<MediaStreamDescription> opened)
        {
            streams = opened;
            string value;
            long ticks;
            if (attributes.TryGetValue(MediaSourceAttributesKeys.Duration, out value) && long.TryParse(value, out ticks)) NaturalDuration = new Duration(TimeSpan.FromTicks(ticks));
            bool canSeek;
            CanSeek = attributes.TryGetValue(MediaSourceAttributesKeys.CanSeek, out value) && bool.TryParse(value, out canSeek) && canSeek;
            foreach (MediaStreamDescription d in streams)
            {
                int size;
                if (d.Type != MediaStreamType.Video) continue;
                if (d.MediaAttributes.TryGetValue(MediaStreamAttributeKeys.Width, out value) && int.TryParse(value, out size)) NaturalVideoWidth = size;
                if (d.MediaAttributes.TryGetValue(MediaStreamAttributeKeys.Height, out value) && int.TryParse(value, out size)) NaturalVideoHeight = size;
            }
            OpenedWithoutSource();
        }

        void IMediaStreamSink.OnSeekCompleted(long time)
        {
            position = TimeSpan.FromTicks(time);
            if (!seekForPlay) return;
            seekForPlay = false;
            endedStreams.Clear();
            foreach (MediaStreamDescription d in streams) streamSource.RequestSample(d.Type);
        }

        void IMediaStreamSink.OnSample(MediaStreamSample sample)
        {
            if (state != MediaElementState.Playing || streamSource == null || sample == null) return;
            MediaStreamDescription d = sample.MediaStreamDescription;
            if (sample.Stream == null)
            {
                if (d != null) endedStreams.Add(d.StreamId);
                if (endedStreams.Count >= streams.Count)
                {
                    SetState(MediaElementState.Stopped);
                    RoutedEventHandler ended = MediaEnded;
                    if (ended != null) ended(this, new RoutedEventArgs { OriginalSource = this });
                }
                return;
            }
            TimeSpan at = TimeSpan.FromTicks(sample.Timestamp);
            if (at > position) position = at;
            if (d != null) streamSource.RequestSample(d.Type);
        }

        void IMediaStreamSink.OnBuffering(double progress)
        {
            BufferingProgress = progress;
            RoutedEventHandler handler = BufferingProgressChanged;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
        }

        void IMediaStreamSink.OnError(string description)
        {
            CloseCurrent();
            EventHandler<ExceptionRoutedEventArgs> failed = MediaFailed;
            if (failed != null) failed(this, new ExceptionRoutedEventArgs(new Exception(description)));
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MediaElement element = (MediaElement)d;
            element.CloseCurrent();
            if (e.NewValue == null) return;
            element.SetState(MediaElementState.Opening);
            Dispatcher.Main.BeginInvoke(new Action(element.OpenedWithoutSource));
        }
    }
}
