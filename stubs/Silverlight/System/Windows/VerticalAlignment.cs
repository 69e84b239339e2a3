// Stands in for the phone's System.Windows.VerticalAlignment (Silverlight).
namespace System.Windows
{
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }
}
