// Stands in for the phone's System.Windows.TextWrapping (Silverlight).
namespace System.Windows
{
    public enum TextWrapping
    {
        NoWrap = 1,
        Wrap = 2
    }
}
