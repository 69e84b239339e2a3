// Stands in for the phone's System.Windows.Controls.SelectionChangedEventHandler (Silverlight).
namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
