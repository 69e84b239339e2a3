// Stands in for the phone's System.Windows.DependencyPropertyChangedEventHandler (Silverlight).
namespace System.Windows
{
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);
}
