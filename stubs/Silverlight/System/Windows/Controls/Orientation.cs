// Stands in for the phone's System.Windows.Controls.Orientation (Silverlight).
namespace System.Windows.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }
}
