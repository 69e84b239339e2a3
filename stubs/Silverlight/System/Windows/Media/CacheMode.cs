// Stands in for the phone's System.Windows.Media.CacheMode (Silverlight).
namespace System.Windows.Media
{
    public class CacheMode : DependencyObject
    {
        protected CacheMode() { }
    }
}
