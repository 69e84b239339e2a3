// Stands in for the phone's System.Windows.Controls.ItemsPanelTemplate (Silverlight).
namespace System.Windows.Controls
{
    public sealed class ItemsPanelTemplate : FrameworkTemplate
    {
        public ItemsPanelTemplate() { }
    }
}
