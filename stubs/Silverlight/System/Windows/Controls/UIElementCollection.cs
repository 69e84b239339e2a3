// Stands in for the phone's System.Windows.Controls.UIElementCollection (Silverlight): a panel's children, each of
// which gets the panel as its parent.
namespace System.Windows.Controls
{
    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        internal UIElementCollection(FrameworkElement owner)
        {
            ItemAdded = item => owner.AddTreeChild(item);
            ItemRemoved = item => owner.RemoveTreeChild(item);
        }

        public void Move(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex) return;
            UIElement item = this[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
        }
    }
}
