// Stands in for the phone's System.Windows.MessageBoxResult (Silverlight).
namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
