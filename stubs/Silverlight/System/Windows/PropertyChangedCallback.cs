// Stands in for the phone's System.Windows.PropertyChangedCallback (Silverlight).
namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
}
