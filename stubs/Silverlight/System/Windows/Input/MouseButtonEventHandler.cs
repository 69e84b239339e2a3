// Stands in for the phone's System.Windows.Input.MouseButtonEventHandler (Silverlight).
namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
