// Stands in for the phone's System.Windows.Media.AlignmentX (Silverlight).
namespace System.Windows.Media
{
    public enum AlignmentX
    {
        Left,
        Center,
        Right
    }
}
