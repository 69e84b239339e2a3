// Stands in for the phone's System.Windows.Visibility (Silverlight).
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }
}
