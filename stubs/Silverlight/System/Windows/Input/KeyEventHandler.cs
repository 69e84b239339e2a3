// Stands in for the phone's System.Windows.Input.KeyEventHandler (Silverlight).
namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}
