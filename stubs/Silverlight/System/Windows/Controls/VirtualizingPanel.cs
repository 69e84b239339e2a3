// Stands in for the phone's System.Windows.Controls.VirtualizingPanel (Silverlight).
namespace System.Windows.Controls
{
    public abstract class VirtualizingPanel : Panel
    {
        protected VirtualizingPanel() { }
    }
}
