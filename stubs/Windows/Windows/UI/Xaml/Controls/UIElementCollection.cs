// Stand-in for the phone's Windows.UI.Xaml.Controls.UIElementCollection (Windows Runtime XAML): a panel's
// children; adding one makes the panel its parent.
using System.Collections.ObjectModel;
using Windows.UI.Xaml;

namespace Windows.UI.Xaml.Controls
{
    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            FrameworkElement child = item as FrameworkElement;
            if (child != null) child.Parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            FrameworkElement child = this[index] as FrameworkElement;
            base.RemoveItem(index);
            if (child != null && child.Parent == owner) child.Parent = null;
        }
    }
}
