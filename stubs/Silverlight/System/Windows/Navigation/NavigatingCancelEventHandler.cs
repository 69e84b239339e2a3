// Stands in for the phone's System.Windows.Navigation.NavigatingCancelEventHandler (Silverlight).
namespace System.Windows.Navigation
{
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
}
