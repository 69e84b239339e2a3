// Stands in for the phone's System.Windows.HorizontalAlignment (Silverlight).
namespace System.Windows
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }
}
