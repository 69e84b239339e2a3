// Stands in for the phone's System.Windows.Media.CaptureDevice (Silverlight).
namespace System.Windows.Media
{
    public abstract class CaptureDevice : DependencyObject
    {
        internal CaptureDevice() { }

        public string FriendlyName { get; internal set; }
        public bool IsDefaultDevice { get; internal set; }
    }
}
