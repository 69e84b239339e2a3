// Stands in for the phone's System.Windows.Navigation.NavigatedEventHandler (Silverlight): the type of Frame.Navigated.
namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
}
