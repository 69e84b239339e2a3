// Stands in for the phone's System.Windows.Navigation.NavigationFailedEventHandler (Silverlight).
namespace System.Windows.Navigation
{
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
}
