// Stands in for the phone's System.Windows.SizeChangedEventHandler (Silverlight).
namespace System.Windows
{
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
}
