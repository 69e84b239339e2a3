// Stands in for the phone's System.Windows.Navigation.NavigationMode (Silverlight).
namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh,
        Reset,
    }
}
