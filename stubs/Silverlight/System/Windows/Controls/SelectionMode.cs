// Stands in for the phone's System.Windows.Controls.SelectionMode (Silverlight).
namespace System.Windows.Controls
{
    public enum SelectionMode
    {
        Single,
        Multiple,
        Extended
    }
}
