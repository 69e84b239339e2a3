// Stands in for the phone's System.Windows.Media.AlignmentY (Silverlight).
namespace System.Windows.Media
{
    public enum AlignmentY
    {
        Top,
        Center,
        Bottom
    }
}
