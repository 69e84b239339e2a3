// Replaces Blend's System.Windows.Interactivity.BehaviorCollection: the behaviours of one element, attached as added.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(_owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }
}
