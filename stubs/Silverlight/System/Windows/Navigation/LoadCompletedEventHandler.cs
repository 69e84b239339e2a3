// Stands in for the phone's System.Windows.Navigation.LoadCompletedEventHandler (Silverlight).
namespace System.Windows.Navigation
{
    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);
}
