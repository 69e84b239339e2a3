// Stands in for the phone's System.Windows.MessageBoxButton (Silverlight).
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1
    }
}
