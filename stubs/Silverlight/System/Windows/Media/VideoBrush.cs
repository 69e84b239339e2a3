// Stands in for the phone's System.Windows.Media.VideoBrush (Silverlight): remembers what it paints from.
namespace System.Windows.Media
{
    public sealed class VideoBrush : TileBrush
    {
        public VideoBrush() { }

        public static readonly DependencyProperty SourceNameProperty = DependencyProperty.Register("SourceName", typeof(string), typeof(VideoBrush), new PropertyMetadata(null));

        public string SourceName { get { return (string)GetValue(SourceNameProperty); } set { SetValue(SourceNameProperty, value); } }

        /// <summary>What the brush was last given to paint (a media element, a capture source, a camera...).</summary>
        public object VideoSource { get; private set; }

        public void SetSource(System.Windows.Controls.MediaElement source) { VideoSource = source; }

        /// <summary>Used by the camera stand-ins to hand the brush their preview.</summary>
        public void SetSourceObject(object source) { VideoSource = source; }
    }
}
