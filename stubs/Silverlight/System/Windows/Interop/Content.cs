// Stands in for the phone's System.Windows.Interop.Content (Silverlight): the screen's size, fixed at a
// 480x800 phone screen at scale 100 (no device here).
namespace System.Windows.Interop
{
    public sealed class Content
    {
        internal Content() { }

        public double ActualWidth { get { return 480; } }

        public double ActualHeight { get { return 800; } }

        public int ScaleFactor { get { return 100; } }
    }
}
