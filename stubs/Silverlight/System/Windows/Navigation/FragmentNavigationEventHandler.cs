// Stands in for the phone's System.Windows.Navigation.FragmentNavigationEventHandler (Silverlight).
namespace System.Windows.Navigation
{
    public delegate void FragmentNavigationEventHandler(object sender, FragmentNavigationEventArgs e);
}
