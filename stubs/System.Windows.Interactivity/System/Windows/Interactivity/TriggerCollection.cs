// Replaces Blend's System.Windows.Interactivity.TriggerCollection: the triggers of one element, attached as added.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public sealed class TriggerCollection : Collection<TriggerBase>
    {
        private readonly DependencyObject _owner;

        internal TriggerCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, TriggerBase item)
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
