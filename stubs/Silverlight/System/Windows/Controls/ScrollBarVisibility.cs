// Stands in for the phone's System.Windows.Controls.ScrollBarVisibility (Silverlight).
namespace System.Windows.Controls
{
    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
        Hidden,
        Visible
    }
}
