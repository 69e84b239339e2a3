// Stands in for the phone's System.Windows.Navigation.NavigatedEventHandler (Silverlight): the type of the
// Navigated events of Frame and NavigationService.
namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
}
