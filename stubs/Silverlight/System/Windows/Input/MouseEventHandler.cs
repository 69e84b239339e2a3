// Stands in for the phone's System.Windows.Input.MouseEventHandler (Silverlight).
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}
