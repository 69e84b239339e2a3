// Stands in for the phone's System.Windows.Media.Projection (Silverlight).
namespace System.Windows.Media
{
    public abstract class Projection : DependencyObject
    {
    }
}
