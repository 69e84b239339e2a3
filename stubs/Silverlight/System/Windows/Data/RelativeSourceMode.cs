// Stands in for the phone's System.Windows.Data.RelativeSourceMode (Silverlight).
namespace System.Windows.Data
{
    public enum RelativeSourceMode
    {
        TemplatedParent = 1,
        Self = 2,
        FindAncestor = 3
    }
}
