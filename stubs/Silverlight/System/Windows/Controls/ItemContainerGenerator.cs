// Stands in for the phone's System.Windows.Controls.ItemContainerGenerator (Silverlight): maps items to the
// containers their ItemsControl made for them.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public sealed class ItemContainerGenerator
    {
        private readonly ItemsControl owner;

        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        public DependencyObject ContainerFromIndex(int index)
        {
            List<DependencyObject> containers = owner.Containers;
            return index >= 0 && index < containers.Count ? containers[index] : null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            int index = owner.Items.IndexOf(item);
            return ContainerFromIndex(index);
        }

        public int IndexFromContainer(DependencyObject container) { return owner.Containers.IndexOf(container); }

        public object ItemFromContainer(DependencyObject container)
        {
            int index = IndexFromContainer(container);
            return index >= 0 && index < owner.Items.Count ? owner.Items[index] : DependencyProperty.UnsetValue;
        }
    }
}
