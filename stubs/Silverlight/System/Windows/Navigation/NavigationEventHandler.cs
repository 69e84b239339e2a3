// Stands in for the phone's System.Windows.Navigation.NavigationEventHandler (Silverlight).
namespace System.Windows.Navigation
{
    public delegate void NavigationEventHandler(object sender, NavigationEventArgs e);
}
