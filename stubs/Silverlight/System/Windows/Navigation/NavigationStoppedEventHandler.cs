// Stands in for the phone's System.Windows.Navigation.NavigationStoppedEventHandler (Silverlight).
namespace System.Windows.Navigation
{
    public delegate void NavigationStoppedEventHandler(object sender, NavigationEventArgs e);
}
