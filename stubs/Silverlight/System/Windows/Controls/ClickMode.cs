// Stands in for the phone's System.Windows.Controls.ClickMode (Silverlight).
namespace System.Windows.Controls
{
    public enum ClickMode
    {
        Release,
        Press,
        Hover
    }
}
