// Replaces Blend's System.Windows.Interactivity.TriggerActionCollection: a trigger's actions, attached to the trigger's element.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public sealed class TriggerActionCollection : Collection<TriggerAction>
    {
        private DependencyObject _associatedObject;

        internal void Attach(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
            foreach (var action in this)
            {
                action.Attach(associatedObject);
            }
        }

        internal void Detach()
        {
            foreach (var action in this)
            {
                action.Detach();
            }
            _associatedObject = null;
        }

        protected override void InsertItem(int index, TriggerAction item)
        {
            base.InsertItem(index, item);
            if (_associatedObject != null)
            {
                item.Attach(_associatedObject);
            }
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }
}
