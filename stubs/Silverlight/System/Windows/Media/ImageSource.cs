// Stands in for the phone's System.Windows.Media.ImageSource (Silverlight).
namespace System.Windows.Media
{
    public abstract class ImageSource : DependencyObject
    {
        internal ImageSource() { }
    }
}
