// Stands in for the phone's System.Windows.TextTrimming (Silverlight).
namespace System.Windows
{
    public enum TextTrimming
    {
        None,
        WordEllipsis
    }
}
